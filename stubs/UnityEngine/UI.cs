// Stand-in for Unity's UI: Canvas, CanvasGroup and the UnityEngine.UI components, which hold their data; Button and Toggle react to the host's clicks.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
		ScreenSpaceCamera = 1,
		WorldSpace = 2
	}

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }

		public Camera worldCamera { get; set; }

		public float scaleFactor { get; set; } = 1f;

		public float referencePixelsPerUnit { get; set; } = 100f;

		public float planeDistance { get; set; } = 100f;

		public int sortingOrder { get; set; }

		public string sortingLayerName { get; set; } = "Default";

		public bool overrideSorting { get; set; }

		public bool pixelPerfect { get; set; }

		public bool isRootCanvas
		{
			get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; }
		}

		public Canvas rootCanvas
		{
			get
			{
				Canvas root = this;
				for (Transform t = transform.parent; t != null; t = t.parent)
				{
					Canvas c = t.GetComponent<Canvas>();
					if (c != null)
					{
						root = c;
					}
				}
				return root;
			}
		}

		/// <summary>
		/// Does nothing in this stub; Unity runs the pending layout and graphic rebuilds of every
		/// canvas during this call.
		/// </summary>
		public static void ForceUpdateCanvases()
		{
		}
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;

		public bool interactable { get; set; } = true;

		public bool blocksRaycasts { get; set; } = true;

		public bool ignoreParentGroups { get; set; }
	}

	public sealed class CanvasRenderer : Component
	{
		/// <summary>
		/// This renderer keeps no state in this stub. GetColor always gives white, SetAlpha is
		/// ignored and GetAlpha always gives 1, whereas Unity stores the color and alpha that are
		/// set and returns them.
		/// </summary>
		public Color GetColor()
		{
			return Color.white;
		}

		public void SetAlpha(float alpha)
		{
		}

		public float GetAlpha()
		{
			return 1f;
		}
	}

	public enum FontStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldAndItalic = 3
	}

	public enum HorizontalWrapMode
	{
		Wrap = 0,
		Overflow = 1
	}

	public enum VerticalWrapMode
	{
		Truncate = 0,
		Overflow = 1
	}
}

namespace UnityEngine.UI
{
	public enum CanvasUpdate
	{
		Prelayout = 0,
		Layout = 1,
		PostLayout = 2,
		PreRender = 3,
		LatePreRender = 4,
		MaxUpdateValue = 5
	}

	public interface ICanvasElement
	{
		Transform transform { get; }

		void Rebuild(CanvasUpdate executing);

		bool IsDestroyed();
	}

	// Rebuilds registered elements right away, since nothing is drawn.
	public class CanvasUpdateRegistry
	{
		static bool _rebuilding;

		public static void RegisterCanvasElementForLayoutRebuild(ICanvasElement element)
		{
			TryRegisterCanvasElementForLayoutRebuild(element);
		}

		/// <summary>
		/// Registration only returns true and queues nothing. Nothing here sets _rebuilding, so
		/// IsRebuildingLayout stays false. Unity queues the element and calls its Rebuild before
		/// the canvas renders.
		/// </summary>
		public static bool TryRegisterCanvasElementForLayoutRebuild(ICanvasElement element)
		{
			return true;
		}

		public static void RegisterCanvasElementForGraphicRebuild(ICanvasElement element)
		{
		}

		public static void UnRegisterCanvasElementForRebuild(ICanvasElement element)
		{
		}

		public static bool IsRebuildingLayout()
		{
			return _rebuilding;
		}

		public static bool IsRebuildingGraphics()
		{
			return false;
		}
	}

	public static class LayoutRebuilder
	{
		/// <summary>
		/// Both calls are empty, so no layout is computed; in Unity they rebuild the layout under
		/// the given RectTransform at once, or mark it for rebuilding.
		/// </summary>
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
		{
		}

		public static void MarkLayoutForRebuild(RectTransform rect)
		{
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour, ICanvasElement
	{
		[SerializeField] Color _color = Color.white;
		[SerializeField] Material _material;
		[SerializeField] bool _raycastTarget = true;

		public virtual Color color
		{
			get { return _color; }
			set { _color = value; }
		}

		public virtual Material material
		{
			// Gives the stored material even when it is null. Unity falls back to defaultMaterial,
			// which there is the built-in UI material and not null.
			get { return _material; }
			set { _material = value; }
		}

		public Material materialForRendering
		{
			get { return _material; }
		}

		public virtual Material defaultMaterial
		{
			get { return null; }
		}

		public virtual Texture mainTexture
		{
			get { return null; }
		}

		public bool raycastTarget
		{
			get { return _raycastTarget; }
			set { _raycastTarget = value; }
		}

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		public Canvas canvas
		{
			get { return GetComponentInParent<Canvas>(); }
		}

		public CanvasRenderer canvasRenderer
		{
			get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); }
		}

		public int depth
		{
			// Only the index among siblings under the same parent; Unity reports the graphic's
			// draw depth across its whole canvas.
			get { return transform.GetSiblingIndex(); }
		}

		/// <summary>
		/// The dirty and rebuild calls are empty, so changes never cause a rebuild; Unity registers
		/// the graphic with CanvasUpdateRegistry.
		/// </summary>
		public virtual void SetAllDirty()
		{
		}

		public virtual void SetLayoutDirty()
		{
		}

		public virtual void SetVerticesDirty()
		{
		}

		public virtual void SetMaterialDirty()
		{
		}

		public virtual void SetNativeSize()
		{
		}

		public virtual void Rebuild(CanvasUpdate update)
		{
		}

		public virtual void LayoutComplete()
		{
		}

		public virtual void GraphicUpdateComplete()
		{
		}

		public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
		{
			// Sets color at once and ignores duration and ignoreTimeScale, while Unity tweens the
			// CanvasRenderer's color and leaves this property as it is. With useAlpha false the
			// current alpha stays: a target of (1,0,0,0.2) on alpha 0.8 gives (1,0,0,0.8).
			color = useAlpha ? targetColor : new Color(targetColor.r, targetColor.g, targetColor.b, color.a);
		}

		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
		}

		public virtual bool Raycast(Vector2 sp, Camera eventCamera)
		{
			return isActiveAndEnabled && _raycastTarget;
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
		public bool maskable { get; set; } = true;
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] string _text = "";

		public virtual string text
		{
			get { return _text; }
			set { _text = value ?? ""; }
		}

		public Font font { get; set; }

		public int fontSize { get; set; } = 14;

		public FontStyle fontStyle { get; set; }

		public TextAnchor alignment { get; set; }

		public bool supportRichText { get; set; } = true;

		public bool resizeTextForBestFit { get; set; }

		public int resizeTextMinSize { get; set; } = 10;

		public int resizeTextMaxSize { get; set; } = 40;

		public float lineSpacing { get; set; } = 1f;

		public HorizontalWrapMode horizontalOverflow { get; set; }

		public VerticalWrapMode verticalOverflow { get; set; }

		// An estimate: half the font size per character.
		public virtual float preferredWidth
		{
			get { return _text.Split('\n').Max(l => l.Length) * fontSize * 0.5f; }
		}

		public virtual float preferredHeight
		{
			get { return _text.Split('\n').Length * fontSize * lineSpacing; }
		}
	}

	public class Image : MaskableGraphic
	{
		public enum Type
		{
			Simple = 0,
			Sliced = 1,
			Tiled = 2,
			Filled = 3
		}

		public enum FillMethod
		{
			Horizontal = 0,
			Vertical = 1,
			Radial90 = 2,
			Radial180 = 3,
			Radial360 = 4
		}

		[SerializeField] Sprite _sprite;

		public Sprite sprite
		{
			get { return _sprite; }
			set { _sprite = value; }
		}

		public Sprite overrideSprite { get; set; }

		public Type type { get; set; }

		public FillMethod fillMethod { get; set; }

		public float fillAmount { get; set; } = 1f;

		public bool fillClockwise { get; set; } = true;

		public int fillOrigin { get; set; }

		public bool fillCenter { get; set; } = true;

		public bool preserveAspect { get; set; }

		public override Texture mainTexture
		{
			// Ignores overrideSprite, which Unity uses in place of sprite when it is set.
			get { return _sprite != null ? _sprite.texture : null; }
		}

		public override void SetNativeSize()
		{
			if (_sprite != null && rectTransform != null)
			{
				// Uses the sprite's pixel size as it is; Unity divides it by the sprite's pixels
				// per unit over the canvas's referencePixelsPerUnit, so the two agree only when
				// that ratio is 1.
				rectTransform.sizeDelta = _sprite.rect.size;
			}
		}
	}

	public class RawImage : MaskableGraphic
	{
		[SerializeField] Texture _texture;

		public Texture texture
		{
			get { return _texture; }
			set { _texture = value; }
		}

		public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		public override Texture mainTexture
		{
			get { return _texture; }
		}
	}

	[Serializable]
	public struct SpriteState
	{
		public Sprite highlightedSprite { get; set; }

		public Sprite pressedSprite { get; set; }

		public Sprite disabledSprite { get; set; }
	}

	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor { get; set; }

		public Color highlightedColor { get; set; }

		public Color pressedColor { get; set; }

		public Color disabledColor { get; set; }

		public float colorMultiplier { get; set; }

		public float fadeDuration { get; set; }

		public static ColorBlock defaultColorBlock => new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.gray, disabledColor = Color.gray, colorMultiplier = 1f, fadeDuration = 0.1f };
	}

	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		public enum Transition
		{
			None = 0,
			ColorTint = 1,
			SpriteSwap = 2,
			Animation = 3
		}

		[SerializeField] bool _interactable = true;
		[SerializeField] Graphic _targetGraphic;

		public bool interactable
		{
			get { return _interactable; }
			set { _interactable = value; }
		}

		public Graphic targetGraphic
		{
			get { return _targetGraphic; }
			set { _targetGraphic = value; }
		}

		public Image image
		{
			get { return _targetGraphic as Image; }
			set { _targetGraphic = value; }
		}

		public Transition transition { get; set; } = Transition.ColorTint;

		public SpriteState spriteState { get; set; }

		public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;

		public Animator animator
		{
			get { return GetComponent<Animator>(); }
		}

		// False when this or a parent CanvasGroup is not interactable.
		public virtual bool IsInteractable()
		{
			if (!_interactable)
			{
				return false;
			}
			for (Transform t = transform; t != null; t = t.parent)
			{
				foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
				{
					if (g.enabled && !g.interactable)
					{
						return false;
					}
					if (g.enabled && g.ignoreParentGroups)
					{
						return true;
					}
				}
			}
			return true;
		}

		public virtual void Select()
		{
			if (EventSystem.current != null)
			{
				EventSystem.current.SetSelectedGameObject(gameObject);
			}
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
		}

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
		}

		public virtual void OnSelect(BaseEventData eventData)
		{
		}

		public virtual void OnDeselect(BaseEventData eventData)
		{
		}
	}

	public class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		[SerializeField] ButtonClickedEvent _onClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get { return _onClick; }
			set { _onClick = value; }
		}

		void Press()
		{
			if (IsActive() && IsInteractable())
			{
				_onClick.Invoke();
			}
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left)
			{
				Press();
			}
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			Press();
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		readonly List<Toggle> _toggles = new List<Toggle>();

		public bool allowSwitchOff { get; set; }

		internal void Register(Toggle toggle)
		{
			if (!_toggles.Contains(toggle))
			{
				_toggles.Add(toggle);
			}
		}

		internal void Unregister(Toggle toggle)
		{
			_toggles.Remove(toggle);
		}

		internal void NotifyToggleOn(Toggle toggle)
		{
			foreach (Toggle t in _toggles.ToArray())
			{
				if (t != toggle)
				{
					t.isOn = false;
				}
			}
		}

		public bool AnyTogglesOn()
		{
			return _toggles.Any(t => t.isOn);
		}

		public IEnumerable<Toggle> ActiveToggles()
		{
			return _toggles.Where(t => t.isOn);
		}

		public void SetAllTogglesOff()
		{
			foreach (Toggle t in _toggles.ToArray())
			{
				t.isOn = false;
			}
		}
	}

	public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
	{
		public enum ToggleTransition
		{
			None = 0,
			Fade = 1
		}

		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		[SerializeField] bool _isOn;
		[SerializeField] ToggleGroup _group;
		[SerializeField] ToggleEvent _onValueChanged = new ToggleEvent();

		public Graphic graphic { get; set; }

		public ToggleTransition toggleTransition { get; set; } = ToggleTransition.Fade;

		public ToggleEvent onValueChanged
		{
			get { return _onValueChanged; }
			set { _onValueChanged = value; }
		}

		public ToggleGroup group
		{
			get { return _group; }
			set
			{
				if (_group != null)
				{
					_group.Unregister(this);
				}
				_group = value;
				if (_group != null)
				{
					_group.Register(this);
					if (_isOn)
					{
						_group.NotifyToggleOn(this);
					}
				}
			}
		}

		public bool isOn
		{
			get { return _isOn; }
			set
			{
				if (_isOn == value)
				{
					return;
				}
				if (!value && _group != null && !_group.allowSwitchOff && _group.AnyTogglesOn() && _group.ActiveToggles().All(t => t == this))
				{
					return;
				}
				_isOn = value;
				if (value && _group != null)
				{
					_group.NotifyToggleOn(this);
				}
				if (graphic != null)
				{
					graphic.canvasRenderer.SetAlpha(value ? 1f : 0f);
				}
				_onValueChanged.Invoke(value);
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (_group != null)
			{
				_group.Register(this);
			}
		}

		protected override void OnDisable()
		{
			if (_group != null)
			{
				_group.Unregister(this);
			}
			base.OnDisable();
		}

		void InternalToggle()
		{
			if (IsActive() && IsInteractable())
			{
				isOn = !isOn;
			}
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left)
			{
				InternalToggle();
			}
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			InternalToggle();
		}
	}

	public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
	{
		public enum Direction
		{
			LeftToRight = 0,
			RightToLeft = 1,
			BottomToTop = 2,
			TopToBottom = 3
		}

		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		[SerializeField] float _value;
		[SerializeField] float _minValue;
		[SerializeField] float _maxValue = 1f;
		[SerializeField] bool _wholeNumbers;
		[SerializeField] SliderEvent _onValueChanged = new SliderEvent();

		public RectTransform fillRect { get; set; }

		public RectTransform handleRect { get; set; }

		public Direction direction { get; set; }

		public SliderEvent onValueChanged
		{
			get { return _onValueChanged; }
			set { _onValueChanged = value; }
		}

		public float minValue
		{
			get { return _minValue; }
			set { _minValue = value; Set(_value, false); }
		}

		public float maxValue
		{
			get { return _maxValue; }
			set { _maxValue = value; Set(_value, false); }
		}

		public bool wholeNumbers
		{
			get { return _wholeNumbers; }
			set { _wholeNumbers = value; Set(_value, false); }
		}

		public float value
		{
			get { return _value; }
			set { Set(value, true); }
		}

		public float normalizedValue
		{
			get { return Mathf.Approximately(_minValue, _maxValue) ? 0f : Mathf.InverseLerp(_minValue, _maxValue, _value); }
			set { this.value = Mathf.Lerp(_minValue, _maxValue, value); }
		}

		void Set(float input, bool sendCallback)
		{
			float v = Mathf.Clamp(input, Mathf.Min(_minValue, _maxValue), Mathf.Max(_minValue, _maxValue));
			if (_wholeNumbers)
			{
				v = Mathf.Round(v);
			}
			if (_value == v)
			{
				return;
			}
			_value = v;
			if (sendCallback)
			{
				_onValueChanged.Invoke(v);
			}
		}

		/// <summary>
		/// Empty here, so dragging never changes value; Unity sets value from the pointer's
		/// position along the slider.
		/// </summary>
		public virtual void OnDrag(PointerEventData eventData)
		{
		}

		public virtual void OnInitializePotentialDrag(PointerEventData eventData)
		{
			eventData.useDragThreshold = false;
		}
	}

	public class Scrollbar : Selectable
	{
		[Serializable]
		public class ScrollEvent : UnityEvent<float>
		{
		}

		/// <summary>
		/// Plain stored values, unlike Unity, which clamps value and size to 0..1 and raises
		/// onValueChanged.
		/// </summary>
		public float value { get; set; }

		public float size { get; set; } = 0.2f;

		public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
	}

	// Holds its settings; scrolling moves content by the drag delta.
	public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
	{
		public enum MovementType
		{
			Unrestricted = 0,
			Elastic = 1,
			Clamped = 2
		}

		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2>
		{
		}

		[SerializeField] RectTransform _content;
		[SerializeField] RectTransform _viewport;
		[SerializeField] ScrollRectEvent _onValueChanged = new ScrollRectEvent();

		public RectTransform content
		{
			get { return _content; }
			set { _content = value; }
		}

		public RectTransform viewport
		{
			get { return _viewport; }
			set { _viewport = value; }
		}

		public bool horizontal { get; set; } = true;

		public bool vertical { get; set; } = true;

		public MovementType movementType { get; set; } = MovementType.Elastic;

		public float elasticity { get; set; } = 0.1f;

		public bool inertia { get; set; } = true;

		public float decelerationRate { get; set; } = 0.135f;

		public float scrollSensitivity { get; set; } = 1f;

		public Vector2 velocity { get; set; }

		public Scrollbar horizontalScrollbar { get; set; }

		public Scrollbar verticalScrollbar { get; set; }

		public ScrollRectEvent onValueChanged
		{
			get { return _onValueChanged; }
			set { _onValueChanged = value; }
		}

		public Vector2 normalizedPosition
		{
			get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
			set
			{
				horizontalNormalizedPosition = value.x;
				verticalNormalizedPosition = value.y;
			}
		}

		/// <summary>
		/// Stored independently of content: setting them moves nothing and dragging leaves them
		/// unchanged, while Unity derives them from the content and viewport bounds.
		/// </summary>
		public float horizontalNormalizedPosition { get; set; }

		public float verticalNormalizedPosition { get; set; } = 1f;

		public void StopMovement()
		{
			velocity = Vector2.zero;
		}

		public virtual void OnInitializePotentialDrag(PointerEventData eventData)
		{
			velocity = Vector2.zero;
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (_content == null)
			{
				return;
			}
			Vector2 delta = new Vector2(horizontal ? eventData.delta.x : 0f, vertical ? eventData.delta.y : 0f);
			Canvas canvas = GetComponentInParent<Canvas>();
			if (canvas != null && canvas.rootCanvas.renderMode != RenderMode.ScreenSpaceOverlay && canvas.rootCanvas.worldCamera != null)
			{
				delta *= canvas.rootCanvas.worldCamera.orthographicSize * 2f / Screen.height;
			}
			// No Clamped or Elastic limits are applied here, unlike Unity.
			_content.anchoredPosition += delta;
			_onValueChanged.Invoke(normalizedPosition);
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
		}

		/// <summary>
		/// Empty, so wheel scrolling moves nothing; Unity scrolls by scrollSensitivity.
		/// </summary>
		public virtual void OnScroll(PointerEventData data)
		{
		}
	}

	public abstract class LayoutGroup : UIBehaviour
	{
		public RectOffset padding { get; set; } = new RectOffset();

		public TextAnchor childAlignment { get; set; }

		/// <summary>
		/// All layout passes are empty, so children are never arranged as they are in Unity.
		/// </summary>
		public virtual void CalculateLayoutInputHorizontal()
		{
		}

		public virtual void CalculateLayoutInputVertical()
		{
		}

		public virtual void SetLayoutHorizontal()
		{
		}

		public virtual void SetLayoutVertical()
		{
		}
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing { get; set; }

		public bool childForceExpandWidth { get; set; } = true;

		public bool childForceExpandHeight { get; set; } = true;

		public bool childControlWidth { get; set; } = true;

		public bool childControlHeight { get; set; } = true;
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}

	public class GridLayoutGroup : LayoutGroup
	{
		public enum Corner
		{
			UpperLeft = 0,
			UpperRight = 1,
			LowerLeft = 2,
			LowerRight = 3
		}

		public enum Axis
		{
			Horizontal = 0,
			Vertical = 1
		}

		public enum Constraint
		{
			Flexible = 0,
			FixedColumnCount = 1,
			FixedRowCount = 2
		}

		public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);

		public Vector2 spacing { get; set; }

		public Corner startCorner { get; set; }

		public Axis startAxis { get; set; }

		public Constraint constraint { get; set; }

		public int constraintCount { get; set; } = 2;
	}

	public class LayoutElement : UIBehaviour
	{
		public bool ignoreLayout { get; set; }

		public float minWidth { get; set; } = -1f;

		public float minHeight { get; set; } = -1f;

		public float preferredWidth { get; set; } = -1f;

		public float preferredHeight { get; set; } = -1f;

		public float flexibleWidth { get; set; } = -1f;

		public float flexibleHeight { get; set; } = -1f;
	}

	public class ContentSizeFitter : UIBehaviour
	{
		public enum FitMode
		{
			Unconstrained = 0,
			MinSize = 1,
			PreferredSize = 2
		}

		public FitMode horizontalFit { get; set; }

		public FitMode verticalFit { get; set; }
	}

	public class Mask : UIBehaviour
	{
		public bool showMaskGraphic { get; set; } = true;
	}

	public class RectMask2D : UIBehaviour
	{
	}

	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode
		{
			ConstantPixelSize = 0,
			ScaleWithScreenSize = 1,
			ConstantPhysicalSize = 2
		}

		public ScaleMode uiScaleMode { get; set; }

		public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);

		public float matchWidthOrHeight { get; set; }

		public float scaleFactor { get; set; } = 1f;
	}

	public class GraphicRaycaster : UIBehaviour
	{
	}

	public abstract class BaseMeshEffect : UIBehaviour
	{
	}

	public class Shadow : BaseMeshEffect
	{
		public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);

		public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);
	}

	public class Outline : Shadow
	{
	}
}

namespace UnityEngine
{
	[Serializable]
	public class RectOffset
	{
		public RectOffset()
		{
		}

		public RectOffset(int left, int right, int top, int bottom)
		{
			this.left = left;
			this.right = right;
			this.top = top;
			this.bottom = bottom;
		}

		public int left { get; set; }

		public int right { get; set; }

		public int top { get; set; }

		public int bottom { get; set; }

		public int horizontal
		{
			get { return left + right; }
		}

		public int vertical
		{
			get { return top + bottom; }
		}
	}
}

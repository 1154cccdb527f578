// Stand-in for Unity's UnityEngine.EventSystems: UIBehaviour, EventSystem with its standalone input module (touches to pointer events), event data and the handler interfaces.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake()
		{
		}

		protected virtual void OnEnable()
		{
		}

		protected virtual void Start()
		{
		}

		protected virtual void OnDisable()
		{
		}

		protected virtual void OnDestroy()
		{
		}

		public virtual bool IsActive()
		{
			return isActiveAndEnabled;
		}

		public bool IsDestroyed()
		{
			return this == null;
		}

		protected virtual void OnRectTransformDimensionsChange()
		{
		}

		protected virtual void OnTransformParentChanged()
		{
		}

		protected virtual void OnCanvasGroupChanged()
		{
		}

		protected virtual void OnValidate()
		{
		}

		protected virtual void Reset()
		{
		}
	}

	public class EventSystem : UIBehaviour
	{
		static EventSystem _current;
		GameObject _selected;

		public static EventSystem current
		{
			get
			{
				// Unity sets the current system from the EventSystems as they are enabled; this
				// stub finds one lazily, the first time the cached value compares equal to null.
				if (_current == null)
				{
					_current = FindObjectOfType<EventSystem>();
				}
				return _current;
			}
			set { _current = value; }
		}

		public GameObject currentSelectedGameObject
		{
			get { return _selected; }
		}

		/// <summary>
		/// Always false in this stub. In Unity it is true while SetSelectedGameObject sends its
		/// deselect and select events, and a nested call in that window logs an error and does
		/// nothing.
		/// </summary>
		public bool alreadySelecting
		{
			get { return false; }
		}

		public int pixelDragThreshold { get; set; } = 5;

		public bool sendNavigationEvents { get; set; } = true;

		protected virtual void Update()
		{
			BaseInputModule module = GetComponent<BaseInputModule>();
			if (module != null && module.isActiveAndEnabled)
			{
				module.Process();
			}
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			SetSelectedGameObject(selected, new BaseEventData(this));
		}

		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (selected == _selected)
			{
				return;
			}
			GameObject old = _selected;
			_selected = selected;
			ExecuteEvents.Execute<IDeselectHandler>(old, pointer, (h, d) => h.OnDeselect(d));
			ExecuteEvents.Execute<ISelectHandler>(selected, pointer, (h, d) => h.OnSelect(d));
		}

		// UI graphics (raycast targets, active) whose screen rectangle holds the pointer, topmost first; world units are pixels, except under a canvas drawn by a camera, which projects them.
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			// Unity asks each enabled raycaster, such as a GraphicRaycaster on a canvas. This stub
			// instead scans every Graphic in the scene, so a graphic under a canvas with no
			// GraphicRaycaster is still hit.
			raycastResults.Clear();
			List<UnityEngine.UI.Graphic> hits = new List<UnityEngine.UI.Graphic>();
			Vector3[] corners = new Vector3[4];
			foreach (UnityEngine.UI.Graphic g in FindObjectsOfType<UnityEngine.UI.Graphic>())
			{
				if (!g.raycastTarget || !g.isActiveAndEnabled || g.rectTransform == null || !BlocksRaycasts(g.transform))
				{
					continue;
				}
				g.rectTransform.GetWorldCorners(corners);
				Canvas canvas = g.GetComponentInParent<Canvas>();
				if (canvas != null && canvas.rootCanvas.renderMode != RenderMode.ScreenSpaceOverlay && canvas.rootCanvas.worldCamera != null)
				{
					for (int i = 0; i < corners.Length; i++)
					{
						corners[i] = canvas.rootCanvas.worldCamera.WorldToScreenPoint(corners[i]);
					}
				}
				Vector2 p = eventData.position;
				if (p.x >= corners[0].x && p.x <= corners[2].x && p.y >= corners[0].y && p.y <= corners[2].y)
				{
					hits.Add(g);
				}
			}
			hits.Sort((a, b) => -HierarchyOrder(a.transform).CompareTo(HierarchyOrder(b.transform)));
			int depth = hits.Count;
			foreach (UnityEngine.UI.Graphic g in hits)
			{
				raycastResults.Add(new RaycastResult { gameObject = g.gameObject, depth = depth--, screenPosition = eventData.position, worldPosition = g.transform.position });
			}
			foreach (PhysicsRaycaster raycaster in FindObjectsOfType<PhysicsRaycaster>())
			{
				raycaster.Raycast(eventData, raycastResults);
			}
		}

		static bool BlocksRaycasts(Transform t)
		{
			for (; t != null; t = t.parent)
			{
				CanvasGroup group = t.GetComponent<CanvasGroup>();
				if (group != null && group.enabled && !group.blocksRaycasts)
				{
					return false;
				}
			}
			return true;
		}

		// Drawing order: later siblings and children draw over earlier ones; overlay canvases over camera ones, then canvas sortingOrder.
		static string HierarchyOrder(Transform t)
		{
			string path = "";
			Canvas canvas = null;
			for (; t != null; t = t.parent)
			{
				path = t.GetSiblingIndex().ToString("D6") + "." + path;
				canvas = t.GetComponent<Canvas>() ?? canvas;
			}
			return (canvas != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay && canvas.worldCamera != null ? "0" : "1") + ((canvas != null ? canvas.sortingOrder : 0) + 500000).ToString("D7") + "." + path;
		}

		// The host sets this while a touch is over UI.
		public bool IsPointerOverGameObject()
		{
			// Unity asks the current input module whether the pointer's last event entered an
			// object. This stub returns the host's flag, and the overload below ignores its
			// pointerId.
			return PointerOverUI;
		}

		public bool IsPointerOverGameObject(int pointerId)
		{
			return PointerOverUI;
		}

		internal static bool PointerOverUI { get; set; }

		internal static void ResetStatics()
		{
			_current = null;
			PointerOverUI = false;
		}
	}

	// The 3D world under the pointer, seen through the camera on the same object: the colliders the ray from the screen point hits, nearest first, after the UI.
	public class PhysicsRaycaster : UIBehaviour
	{
		public LayerMask eventMask { get; set; } = -1;

		public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			Camera camera = GetComponent<Camera>();
			if (!isActiveAndEnabled || camera == null || !camera.enabled)
			{
				return;
			}
			Ray ray = camera.ScreenPointToRay(eventData.position);
			foreach (RaycastHit hit in Physics.RaycastAll(ray, camera.farClipPlane, eventMask & camera.cullingMask))
			{
				resultAppendList.Add(new RaycastResult { gameObject = hit.collider.gameObject, distance = hit.distance, screenPosition = eventData.position, worldPosition = hit.point });
			}
		}
	}

	public abstract class BaseInputModule : UIBehaviour
	{
		public abstract void Process();
	}

	// Turns finger 0 (the mouse) into pointer down, drag, up and click events on the topmost UI object under it, as Unity's module does each frame.
	public class StandaloneInputModule : BaseInputModule
	{
		PointerEventData _pointer;

		public override void Process()
		{
			// Unlike Unity's StandaloneInputModule, this sends no enter, exit, scroll, drop or
			// initialize-potential-drag events. It reads no mouse, does no navigation, submit or
			// cancel, and leaves the selection unchanged on press.
			if (Input.touchCount == 0)
			{
				return;
			}
			Touch touch = Input.GetTouch(0);
			EventSystem system = GetComponent<EventSystem>();
			if (touch.phase == TouchPhase.Began)
			{
				_pointer = new PointerEventData(system) { position = touch.position, pressPosition = touch.position, clickCount = 1, eligibleForClick = true };
				GameObject target = Raycast(system, _pointer);
				_pointer.rawPointerPress = target;
				_pointer.pointerPress = ExecuteEvents.ExecuteHierarchy(target, _pointer, ExecuteEvents.pointerDownHandler) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
				_pointer.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target) ?? ExecuteEvents.GetEventHandler<IBeginDragHandler>(target);
			}
			else if (_pointer != null && touch.phase == TouchPhase.Moved)
			{
				_pointer.delta = touch.position - _pointer.position;
				_pointer.position = touch.position;
				// useDragThreshold is ignored here; Unity starts the drag on the first move when
				// it is false.
				if (_pointer.pointerDrag != null && !_pointer.dragging && (touch.position - _pointer.pressPosition).magnitude >= system.pixelDragThreshold)
				{
					_pointer.dragging = true;
					_pointer.eligibleForClick = false;
					ExecuteEvents.Execute(_pointer.pointerDrag, _pointer, ExecuteEvents.beginDragHandler);
				}
				if (_pointer.dragging)
				{
					ExecuteEvents.Execute(_pointer.pointerDrag, _pointer, ExecuteEvents.dragHandler);
				}
			}
			else if (_pointer != null && (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled))
			{
				_pointer.position = touch.position;
				GameObject target = Raycast(system, _pointer);
				ExecuteEvents.Execute(_pointer.pointerPress, _pointer, ExecuteEvents.pointerUpHandler);
				if (_pointer.eligibleForClick && _pointer.pointerPress != null && ExecuteEvents.GetEventHandler<IPointerClickHandler>(target) == _pointer.pointerPress)
				{
					ExecuteEvents.Execute(_pointer.pointerPress, _pointer, ExecuteEvents.pointerClickHandler);
				}
				if (_pointer.dragging)
				{
					ExecuteEvents.Execute(_pointer.pointerDrag, _pointer, ExecuteEvents.endDragHandler);
				}
				_pointer = null;
			}
		}

		static GameObject Raycast(EventSystem system, PointerEventData pointer)
		{
			List<RaycastResult> hits = new List<RaycastResult>();
			system.RaycastAll(pointer, hits);
			pointer.pointerCurrentRaycast = hits.Count > 0 ? hits[0] : new RaycastResult();
			return pointer.pointerCurrentRaycast.gameObject;
		}
	}

	public abstract class AbstractEventData
	{
		protected bool m_Used;

		public virtual bool used
		{
			get { return m_Used; }
		}

		public virtual void Use()
		{
			m_Used = true;
		}

		public virtual void Reset()
		{
			m_Used = false;
		}
	}

	public class BaseEventData : AbstractEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
			// Always null in this stub; in Unity it is the event system's current input module.
			currentInputModule = null;
			this.eventSystem = eventSystem;
		}

		public EventSystem eventSystem { get; }

		public object currentInputModule { get; }

		public GameObject selectedObject { get; set; }
	}

	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }

		public float distance;
		public int depth;
		public Vector3 worldPosition;
		public Vector2 screenPosition;

		public bool isValid
		{
			get { return gameObject != null; }
		}
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton
		{
			Left = 0,
			Right = 1,
			Middle = 2
		}

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}

		public int pointerId { get; set; }

		public Vector2 position { get; set; }

		public Vector2 delta { get; set; }

		public Vector2 pressPosition { get; set; }

		public Vector2 scrollDelta { get; set; }

		public float clickTime { get; set; }

		public int clickCount { get; set; }

		public bool eligibleForClick { get; set; }

		public bool dragging { get; set; }

		public bool useDragThreshold { get; set; } = true;

		public InputButton button { get; set; }

		public GameObject pointerEnter { get; set; }

		public GameObject pointerPress { get; set; }

		public GameObject rawPointerPress { get; set; }

		public GameObject pointerDrag { get; set; }

		public GameObject lastPress { get; set; }

		public RaycastResult pointerCurrentRaycast { get; set; }

		public RaycastResult pointerPressRaycast { get; set; }

		public Camera enterEventCamera { get; set; }

		public Camera pressEventCamera { get; set; }

		public bool IsPointerMoving()
		{
			return delta.sqrMagnitude > 0f;
		}
	}

	public interface IEventSystemHandler
	{
	}

	public interface IPointerEnterHandler : IEventSystemHandler
	{
		void OnPointerEnter(PointerEventData eventData);
	}

	public interface IPointerExitHandler : IEventSystemHandler
	{
		void OnPointerExit(PointerEventData eventData);
	}

	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler : IEventSystemHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}

	public interface IInitializePotentialDragHandler : IEventSystemHandler
	{
		void OnInitializePotentialDrag(PointerEventData eventData);
	}

	public interface IBeginDragHandler : IEventSystemHandler
	{
		void OnBeginDrag(PointerEventData eventData);
	}

	public interface IDragHandler : IEventSystemHandler
	{
		void OnDrag(PointerEventData eventData);
	}

	public interface IEndDragHandler : IEventSystemHandler
	{
		void OnEndDrag(PointerEventData eventData);
	}

	public interface IDropHandler : IEventSystemHandler
	{
		void OnDrop(PointerEventData eventData);
	}

	public interface IScrollHandler : IEventSystemHandler
	{
		void OnScroll(PointerEventData eventData);
	}

	public interface ISelectHandler : IEventSystemHandler
	{
		void OnSelect(BaseEventData eventData);
	}

	public interface IDeselectHandler : IEventSystemHandler
	{
		void OnDeselect(BaseEventData eventData);
	}

	public interface ISubmitHandler : IEventSystemHandler
	{
		void OnSubmit(BaseEventData eventData);
	}

	public interface ICancelHandler : IEventSystemHandler
	{
		void OnCancel(BaseEventData eventData);
	}

	// Calls a handler interface on the active, enabled components of a GameObject, as the host's input does.
	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (target == null || !target.activeInHierarchy)
			{
				return false;
			}
			List<T> handlers = new List<T>();
			foreach (Component c in target.GetComponents<Component>())
			{
				Behaviour b = c as Behaviour;
				if (c is T && (b == null || b.isActiveAndEnabled))
				{
					handlers.Add((T)(object)c);
				}
			}
			foreach (T h in handlers)
			{
				try
				{
					functor(h, eventData);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			return handlers.Count > 0;
		}

		public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
		{
			for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
			{
				if (Execute(t.gameObject, eventData, callbackFunction))
				{
					return t.gameObject;
				}
			}
			return null;
		}

		public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
		{
			// Unity counts only handlers on active objects whose behaviours are active and
			// enabled. This stub takes the first object up the parent chain that has any component
			// of type T, even a disabled one.
			for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
			{
				if (t.GetComponent<T>() != null)
				{
					return t.gameObject;
				}
			}
			return null;
		}

		public static EventFunction<IPointerDownHandler> pointerDownHandler => (h, d) => h.OnPointerDown((PointerEventData)d);
		public static EventFunction<IPointerUpHandler> pointerUpHandler => (h, d) => h.OnPointerUp((PointerEventData)d);
		public static EventFunction<IPointerClickHandler> pointerClickHandler => (h, d) => h.OnPointerClick((PointerEventData)d);
		public static EventFunction<IPointerEnterHandler> pointerEnterHandler => (h, d) => h.OnPointerEnter((PointerEventData)d);
		public static EventFunction<IPointerExitHandler> pointerExitHandler => (h, d) => h.OnPointerExit((PointerEventData)d);
		public static EventFunction<IInitializePotentialDragHandler> initializePotentialDrag => (h, d) => h.OnInitializePotentialDrag((PointerEventData)d);
		public static EventFunction<IBeginDragHandler> beginDragHandler => (h, d) => h.OnBeginDrag((PointerEventData)d);
		public static EventFunction<IDragHandler> dragHandler => (h, d) => h.OnDrag((PointerEventData)d);
		public static EventFunction<IEndDragHandler> endDragHandler => (h, d) => h.OnEndDrag((PointerEventData)d);
		public static EventFunction<IDropHandler> dropHandler => (h, d) => h.OnDrop((PointerEventData)d);
		public static EventFunction<IScrollHandler> scrollHandler => (h, d) => h.OnScroll((PointerEventData)d);
		public static EventFunction<ISubmitHandler> submitHandler => (h, d) => h.OnSubmit(d);
		public static EventFunction<ICancelHandler> cancelHandler => (h, d) => h.OnCancel(d);
	}
}

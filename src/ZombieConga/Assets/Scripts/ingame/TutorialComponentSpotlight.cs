/*
 * Darkens the screen except for one rectangle during a tutorial step, with separate rectangles for
 * portrait and landscape. SetupWithMessage stores the message, creates the spotlight popup and
 * subscribes to orientation changes, which swap the image's sprite. Sprites are painted from the
 * message on first access and cached until DestroySpotlight clears them. Once the puzzle view
 * exists, the image is moved above its root view. OnDisable hides the popup and drops the
 * subscriptions.
 */
using UnityEngine;
using UnityEngine.UI;
using Belsavel.UI;
using Belsavel.Game.UI;
using Belsavel.Core;
using Belsavel.Core.Protobuf;

namespace Belsavel.Game {
	public class TutorialComponentSpotlight : TutorialComponent {
		public float x;
		public float y;
		public int width;
		public int height;

		public float landscapeX;
		public float landscapeY;
		public int landscapeWidth;
		public int landscapeHeight;
	
		[SerializeField] private TutorialComponentSpotlightMessage message;
		public Popup dialog;

		/// <summary>
		/// Static, so every instance shares these two textures, and each SpotlightSprite call
		/// repaints every pixel of the chosen one.
		/// </summary>
		private static Texture2D _spotlightTexturePortrait = new Texture2D(320, 568);
		private static Texture2D _spotlightTextureLandscape = new Texture2D(568, 320);

		private Sprite _landscapeSprite;
		/// <summary>
		/// Painted from message on first read and cached; assigning null makes the next read paint
		/// it again.
		/// </summary>
		public Sprite LandscapeSprite {
			get {
				if (_landscapeSprite == null) {
					_landscapeSprite = SpotlightSprite(true);
				}
				
				return _landscapeSprite;
			}
			set {
				_landscapeSprite = value;
			}
		}
		
		private Sprite _portraitSprite;
		public Sprite PortraitSprite {
			get 
			{
				if (_portraitSprite == null) {
					_portraitSprite = SpotlightSprite(false);
				}
				
				return _portraitSprite;
			}
			set {
				_portraitSprite = value;
			}
		}

		private Image _image;

		public override TutorialComponentType ComponentType()
		{
			return TutorialComponentType.Spotlight;
		}

		/// <summary>
		/// Built from the public fields, not from the stored message.
		/// </summary>
		public override ProtobufMessage ConvertToMessage ()
		{
			TutorialComponentSpotlightMessage message = new TutorialComponentSpotlightMessage();
			message.portraitWidth = width;
			message.portraitHeight = height;
			message.landscapeWidth = landscapeWidth;
			message.landscapeHeight = landscapeHeight;

			message.component.portraitX = x;
			message.component.portraitY = y;
			message.component.landscapeX = landscapeX;
			message.component.landscapeY = landscapeY;

			return message;
		}

		public override void SetupWithMessage(ProtobufMessage message_)
		{
			message = (TutorialComponentSpotlightMessage)message_;
			CreateSpotlight();

			DeviceOrientationEventManager.Instance.DeviceOrientationChanged += UpdateSpotlight;
		}
		
		/// <summary>
		/// Subscribing here lets the image move above the root view even when the puzzle view
		/// initializes after the spotlight is created.
		/// </summary>
		private void Awake()
		{
			PuzzleViewController.OnPuzzleViewInitialized += SetupRootView;
		}

		void OnDisable()
		{
			DestroySpotlight();
			if ( DeviceOrientationEventManager.Instance  != null )
				DeviceOrientationEventManager.Instance.DeviceOrientationChanged -= UpdateSpotlight;

			PuzzleViewController.OnPuzzleViewInitialized -= SetupRootView;
		}

		/// <summary>
		/// Orientation-change handler: reads the current game orientation and passes it on.
		/// </summary>
		public void UpdateSpotlight() {
			UpdateSpotlight(DeviceUtils.IsGameLandscapeOrientation());
		}

		public void UpdateSpotlight(bool isLandscape)
		{
			if (_image != null) {
				_image.sprite = SpriteForOrientation(isLandscape);
			}
		}

		public void CreateSpotlight() {
			// Creation is asynchronous; _image stays null, and UpdateSpotlight and SetupRootView
			// do nothing, until this callback runs.
			ViewManagerRegistry.MainViewManager.CreateAtScreenPoint<Popup>("tutorial_spotlight", Vector3.zero, (createdDialog) => {
				_image = createdDialog.transform.GetComponent<Image>();
				_image.sprite = SpriteForOrientation(DeviceUtils.IsGameLandscapeOrientation());

				dialog = createdDialog;
				dialog.gameObject.SetActive(isActiveAndEnabled);
				dialog.gameObject.transform.localPosition = Vector3.zero;
				
				TutorialComponentDialog ourDialog = transform.parent.GetComponentInChildren<TutorialComponentDialog>();
				
				if (ourDialog != null && ourDialog.dialog != null) {
					// One sibling below the popup of the dialog component under the same parent,
					// so that dialog draws over the dark overlay.
					dialog.transform.SetSiblingIndex(ourDialog.dialog.transform.GetSiblingIndex() - 1);
				}
				
				RootView rootView = ViewManagerRegistry.MainViewManager.GetComponentInChildren<RootView>();
				if (rootView != null && rootView.gameObject.GetComponent<PuzzleView>() != null) {
					SetupRootView(rootView);
				}
			});
		}

		Sprite SpriteForOrientation(bool isLandscape) 
		{
			if (isLandscape) 
			{
				return LandscapeSprite;
			}

			return PortraitSprite;
		}

		/// <summary>
		/// Reads from message, so message must be set, as SetupWithMessage does, before either
		/// sprite property is read.
		/// </summary>
		public Sprite SpotlightSprite(bool landscape) {
			Color darkColor = new Color(0, 0, 0, 0.5f);
			Color clearColor = new Color(0, 0, 0, 0);
			
			int width = 0;
			int height = 0;
			float textureX = 0;
			float textureY = 0;

			Texture2D texture = null;
			
			if (landscape) {
				width = message.landscapeWidth;
				height = message.landscapeHeight;

				textureX = message.component.landscapeX;
				textureY = message.component.landscapeY;
			
				texture = _spotlightTextureLandscape;
			}
			else {
				width = message.portraitWidth;
				height = message.portraitHeight;

				textureX = message.component.portraitX;
				textureY = message.component.portraitY;

				texture = _spotlightTexturePortrait;
			}

			Rect rect = new Rect();
			rect.x = 0;
			rect.y = 0;
			rect.width = texture.width;
			rect.height = texture.height;

			// Inside the rectangle pixels are transparent, elsewhere half-opaque black; bounds are
			// inclusive, so x 10 with width 20 clears columns 10 to 30, 21 pixels. Texture pixel
			// coordinates start at the bottom-left.
			for (int x = 0; x < texture.width; x++) {
				for (int y = 0; y < texture.height; y++) {
					if (x >= textureX && x <= textureX + width && y >= textureY && y <= textureY + height) {
						texture.SetPixel(x, y, clearColor);
					}
					else {
						texture.SetPixel(x, y, darkColor);
					}
				}
			}

			texture.Apply();

			return Sprite.Create(texture, rect, Vector2.zero);
		}
		void SetupRootView(RootView rootView)
		{
			if (_image == null)
			{
				return;
			}

			rootView.MoveAboveRoot(_image.gameObject);
		}

		public void DestroySpotlight() {
			if (dialog != null) {
				dialog.Hide();
				dialog = null;
			}

			_image = null;
			PortraitSprite = null;
			LandscapeSprite = null;
		}
	}

}

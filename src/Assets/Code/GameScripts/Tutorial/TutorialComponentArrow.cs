/*
 * Shows a bobbing arrow image at a position and direction from a TutorialComponentArrowMessage,
 * with separate portrait and landscape values. SetupWithMessage places it at once and again on
 * each orientation change. CreateArrow builds a child GameObject and loads the image for the
 * direction. Once loaded, it moves the image above the puzzle root view; SetupRootView does the
 * same when the puzzle view initializes later. Update recreates a missing arrow and bobs it along
 * its axis every frame. OnDisable destroys the arrow and drops the event subscriptions.
 */
using UnityEngine;
using Belsavel.Core;
using Belsavel.Core.Protobuf;
using Belsavel.UI;

namespace Belsavel.Game
{
    public class TutorialComponentArrow : TutorialComponent
    {
        public ArrowDirection direction;
        public ArrowDirection landscapeDirection;
        public float portraitX;
        public float portraitY;
        public float landscapeX;
        public float landscapeY;
        
        [SerializeField] private TutorialComponentArrowMessage message;
        [SerializeField] private GameObject _arrowGameObject;

        /// <summary>
        /// The direction in use for the current orientation. Update reads it to choose the bob
        /// axis.
        /// </summary>
        ArrowDirection _currentDirection;
        /// <summary>
        /// These reference width and height values are divided into the current camera size, so
        /// single-direction arrow positions scale with the screen.
        /// </summary>
        private static Vector2 _landscapeRatio = new Vector2(17.78f, 10); //We're going to use this to scale our arrow postion. This is actually the aspect ratio (width/height).
        private static Vector2 _portraitRatio = new Vector2(8.995f, 16);  //We're going to use this to scale our arrow postion. This is actually the aspect ratio (width/height).
        private UnityEngine.UI.Image _loadedImage;

        public override TutorialComponentType ComponentType()
        {
            return TutorialComponentType.Arrow;
        }

        public override Belsavel.Core.Protobuf.ProtobufMessage ConvertToMessage()
        {
            TutorialComponentArrowMessage message = new TutorialComponentArrowMessage();
            message.portraitDirection = direction;
            message.landscapeDirection = landscapeDirection;
            message.component.portraitX = portraitX;
            message.component.portraitY = portraitY;
            message.component.landscapeX = landscapeX;
            message.component.landscapeY = landscapeY;
            return message;
        }

        public override void SetupWithMessage(Belsavel.Core.Protobuf.ProtobufMessage message_)
        {
            message = (TutorialComponentArrowMessage)message_;
            
            // Must follow the assignment above, because positioning reads message.
            OnDeviceOrientationChanged();
            // Added on each SetupWithMessage call and removed in OnDisable.
            Singleton<DeviceOrientationEventManager>.Instance.DeviceOrientationChanged += OnDeviceOrientationChanged;
        }

        void Awake()
        {
            // Lets the image be raised above a puzzle root view that is initialized after the
            // image loads.
            PuzzleViewController.OnPuzzleViewInitialized += SetupRootView;
        }

        void OnDisable()
        {
            Destroy(_arrowGameObject);
            _arrowGameObject = null;

            if (Singleton<DeviceOrientationEventManager>.Instance != null)
            {
                Singleton<DeviceOrientationEventManager>.Instance.DeviceOrientationChanged -= OnDeviceOrientationChanged;
            }

            PuzzleViewController.OnPuzzleViewInitialized -= SetupRootView;
        }

        /// <summary>
        /// Recreates the arrow for the current orientation whenever it has been destroyed, so it is
        /// never left without one.
        /// </summary>
        private void Update()
        {
            if (_arrowGameObject == null)
            {
                CreateArrow(DeviceUtils.IsGameLandscapeOrientation());
            }

            // A sine with a period of one second and an amplitude of 0.15 units. The arrow's local
            // position swings between -0.15 and +0.15 along one axis.
            float offset = .15f * Mathf.Sin (2 * Mathf.PI * Time.time);
            switch (_currentDirection)
            {
                case ArrowDirection.Up:
                case ArrowDirection.Down:
                case ArrowDirection.UpDown:
                    _arrowGameObject.transform.localPosition = new Vector3 (0.0f, offset, 0.0f);
                    break;
                case ArrowDirection.Left:
                case ArrowDirection.Right:
                case ArrowDirection.LeftRight:
                    _arrowGameObject.transform.localPosition = new Vector3 (offset, 0.0f, 0.0f);
                    break;
            }
        }

        private void OnDeviceOrientationChanged()
        {
            // orthographicSize is half the view height, so doubling it gives the height in world
            // units. Width then follows from the screen's aspect.
            float cameraHeight = Camera.main.orthographicSize * 2;
            float cameraWidth = cameraHeight * Screen.width / Screen.height;
            _currentDirection = DirectionForOrientation(DeviceUtils.IsGameLandscapeOrientation());
            if (DeviceUtils.IsGamePortraitOrientation())
            {
                transform.position = new Vector3(message.component.portraitX, message.component.portraitY, 0);
                CreateArrow(false);
            }
            else
            {
                transform.position = new Vector3(message.component.landscapeX, message.component.landscapeY, 0);
                CreateArrow(true);
            }

            // Double-headed arrows are shifted by the board offset. Single-direction arrows are
            // scaled instead.
            switch (_currentDirection)
            {
                case ArrowDirection.LeftRight:
                case ArrowDirection.UpDown:
                    transform.position = new Vector3(transform.position.x + AppBoardController.board_offset.x,
                        transform.position.y + AppBoardController.board_offset.y, transform.position.z);
                    break;
                case ArrowDirection.Up:
                case ArrowDirection.Down:
                case ArrowDirection.Left:
                case ArrowDirection.Right:
                    if (DeviceUtils.IsGamePortraitOrientation()) {
                        // For example, portraitX 2 with a camera width of 4.4975 gives 2 * 4.4975
                        // / 8.995 = 1.
                        transform.position = new Vector3(transform.position.x * cameraWidth/_portraitRatio.x, transform.position.y * cameraHeight/_portraitRatio.y, 0);
                    } else {
                        transform.position = new Vector3(transform.position.x * cameraWidth/_landscapeRatio.x, transform.position.y * cameraHeight/_landscapeRatio.y, 0);
                    }
                    break;
            }
        }

        /// <summary>
        /// Destroys any previous arrow first, so there is only one arrow child. A direction with no
        /// case leaves the image name null.
        /// </summary>
        public void CreateArrow(bool isLandscape)
        {
            if (_arrowGameObject != null)
            {
                Destroy(_arrowGameObject);
            }

            _arrowGameObject = new GameObject("Arrow");
            _arrowGameObject.transform.SetParent(gameObject.transform, false);

            string arrowImageName = null;
            _currentDirection = DirectionForOrientation(isLandscape);
            switch (_currentDirection)
            {
                case ArrowDirection.Up:
                    arrowImageName = "tutorial_arrow_up.png";
                    break;
                case ArrowDirection.Down:
                    arrowImageName = "tutorial_arrow_down.png";
                    break;
                case ArrowDirection.Left:
                    arrowImageName = "tutorial_arrow_left.png";
                    break;
                case ArrowDirection.Right:
                    arrowImageName = "tutorial_arrow_right.png";
                    break;
                case ArrowDirection.LeftRight:
                    arrowImageName = "tutorial_arrow_left_right.png";
                    break;
                case ArrowDirection.UpDown:
                    arrowImageName = "tutorial_arrow_up_down.png";
                    break;
            }
            
            // The callback runs when the image has loaded. The image is raised now only if the
            // current root view is a PuzzleView; otherwise SetupRootView does it on
            // OnPuzzleViewInitialized.
            FloatingImage.PopupImageFollower("tutorial_arrow", _arrowGameObject.transform, arrowImageName, false, (UnityEngine.UI.Image loadedImage) => {
                _loadedImage = loadedImage;
                var currentRootview = ViewManagerRegistry.MainViewManager.GetComponentInChildren<RootView>();
                if (currentRootview != null && currentRootview.gameObject.GetComponent<Belsavel.Game.UI.PuzzleView>() != null)
                {
                    SetupRootView(currentRootview);
                }
            });
        }

		/// <summary>
		/// Does nothing until the image has loaded.
		/// </summary>
		void SetupRootView(RootView rootView) {
			if (_loadedImage == null) {
				return;
			}
			rootView.MoveAboveRoot(_loadedImage.gameObject);
		}

        /// <summary>
        /// Reads the message, not the inspector direction fields, which are used only by
        /// ConvertToMessage.
        /// </summary>
        ArrowDirection DirectionForOrientation(bool isLandscape)
        {
            if (isLandscape)
            {
                return message.landscapeDirection;
            }

            return message.portraitDirection;
        }
    }
}

/*
 * Shows a popup text dialog that follows this component's transform, placed at portrait or
 * landscape coordinates from its message. SetupWithMessage positions it and asks the main view
 * manager for a TutorialDialog popup. The creation callback fills in the text, sets the okay
 * button's visibility, subscribes to view events and shows the popup. When the popup finishes
 * hiding, OnViewHideEnd raises OnDialogClosed, which completes a dialog action step. OnDisable
 * hides the popup and drops the event subscriptions.
 */
using UnityEngine;
using Belsavel.Core;
using Belsavel.Core.Protobuf;
using Belsavel.UI;
using UnityEngine.UI;

namespace Belsavel.Game
{
    public class TutorialComponentDialog : TutorialComponent, IViewEventSubscriber, IViewHideEndSubscriber, IViewDismissSubscriber
    {
        public string text = string.Empty;

        public float portraitX;
        public float portraitY;
        public float landscapeX;
        public float landscapeY;

        [SerializeField] private TutorialComponentDialogMessage message;

        [HideInInspector] public FontController body;
        [HideInInspector] public Popup dialog;
        [HideInInspector] public Button okayButton;

        /// <summary>
        /// Holds a ShowOkayButton request made before the popup exists; the creation callback
        /// applies it.
        /// </summary>
        bool _buttonEnabled = false;

        public override TutorialComponentType ComponentType()
        {
            return TutorialComponentType.Dialog;
        }

        public override Belsavel.Core.Protobuf.ProtobufMessage ConvertToMessage()
        {
            TutorialComponentDialogMessage message = new TutorialComponentDialogMessage();
            message.text = this.text;
            message.component.portraitX = portraitX;
            message.component.portraitY = portraitY;
            message.component.landscapeX = landscapeX;
            message.component.landscapeY = landscapeY;
            return message;
        }

        public override void SetupWithMessage(Belsavel.Core.Protobuf.ProtobufMessage message_)
        {
            message = (TutorialComponentDialogMessage)message_;

            OnDeviceOrientationChanged();

            // Reset so the button starts hidden unless ShowOkayButton is called before the popup
            // arrives.
            _buttonEnabled = false;
            ViewManagerRegistry.MainViewManager.Create("TutorialDialog", delegate(Popup createdDialog){
                // Creation can finish after this component was disabled; the popup is then hidden
                // at once and left unconfigured.
                if (!isActiveAndEnabled) {
                    createdDialog.Hide();
                    return;
                }

                var followTransformUIObject = createdDialog.gameObject.GetOrAddComponent<FollowTransformUIObject>();
                followTransformUIObject.TargetTransform = gameObject.transform;
                
                dialog = createdDialog;

                dialog.gameObject.SetActive(isActiveAndEnabled);
                body = createdDialog.GetComponentInChildren<FontController>();
                body.text = this.message.text;

                okayButton = createdDialog.GetComponentInChildren<Button>();
                okayButton.gameObject.SetActive(_buttonEnabled);

                createdDialog.SubscribeToViewEvents(this);
                createdDialog.GetOrAddComponent<AndroidBackNoOpBehavior>();
                createdDialog.Show();

                var currentRootview = ViewManagerRegistry.MainViewManager.GetComponentInChildren<RootView>();
                if (currentRootview != null && currentRootview.gameObject.GetComponent<Belsavel.Game.UI.PuzzleView>() != null)
                {
                    SetupRootView(currentRootview);
                }

                // Places this dialog directly after a child spotlight's dialog in sibling order,
                // so it draws above that one.
                TutorialComponentSpotlight tutorialSpotlight = this.transform.GetComponentInChildren<TutorialComponentSpotlight>();
                if (tutorialSpotlight != null && tutorialSpotlight.dialog != null)
                    dialog.transform.SetSiblingIndex(tutorialSpotlight.dialog.transform.GetSiblingIndex() + 1);
            });
            Singleton<DeviceOrientationEventManager>.Instance.DeviceOrientationChanged += OnDeviceOrientationChanged;
        }

        void Awake()
        {
            PuzzleViewController.OnPuzzleViewInitialized += SetupRootView;
        }

        /// <summary>
        /// Does nothing until the popup exists, or after OnDisable has cleared it.
        /// </summary>
        void SetupRootView(RootView rootView) {
			if (dialog == null) {
				return;
			}
            
            rootView.MoveAboveRoot(dialog.gameObject);
        }

        void OnDisable()
        {
            if (dialog != null)
            {
                dialog.Hide();
                // Clearing the reference makes a later SetupRootView or ShowOkayButton skip the
                // hidden popup.
                dialog = null;
            }

            if (Singleton<DeviceOrientationEventManager>.Instance != null)
            {
                Singleton<DeviceOrientationEventManager>.Instance.DeviceOrientationChanged -= OnDeviceOrientationChanged;
            }

            PuzzleViewController.OnPuzzleViewInitialized -= SetupRootView;
        }

        void OnDeviceOrientationChanged()
        {
            if (DeviceUtils.IsGamePortraitOrientation())
            {
                transform.position = new Vector3(message.component.portraitX, message.component.portraitY, 0);
            }
            else
            {
                transform.position = new Vector3(message.component.landscapeX, message.component.landscapeY, 0);
            }
        }

        // Subscriber methods
        public void OnViewHideEnd(GameObject view) 
        {
            // Any hide end of the popup counts as the dialog being closed for the tutorial.
            TutorialAction.OnDialogClosed();
        }

        public void OnViewDismiss(GameObject view) 
        {
            // Stops receiving view events once the popup is dismissed.
            dialog.UnsubscribeToViewEvents(this);
        }

        public void ShowOkayButton(bool shouldShow)
        {
            // Before the popup exists, only the request is stored, for the creation callback to
            // apply.
            if (okayButton == null)
            {
                _buttonEnabled = shouldShow;
            }
            else
            {
                okayButton.gameObject.SetActive(shouldShow);
            }
        }
    }
}

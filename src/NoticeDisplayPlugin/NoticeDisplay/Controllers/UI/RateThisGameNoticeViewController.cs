/*
 * Shows the rate-this-game notice as a dialog. Present queues ShowView with the
 * ViewPresentationManager; ShowView freezes the main canvas snapshot, creates the dialog, and
 * wires its view to this controller and the notice set by SetNoticeMessage. RateThisGame opens the
 * notice URL when one is set and hides the dialog, while OnViewDismiss drops the queued entry,
 * clears the notice and unsubscribes.
 */
using System;
using UnityEngine;
using Belsavel.Core;
using Belsavel.UI;
using Belsavel.DisplayNotice.UI;

namespace Belsavel.DisplayNotice
{
    public class RateThisGameNoticeViewController : INoticeViewController, IViewEventSubscriber, IViewDismissSubscriber
    {
        private Dialog _dialog;
        private RateThisGameNoticeMessage _notice;

        public void SetNoticeMessage(INoticeMessage inputMessage)
        {
            // The cast yields null for any other message type, so a RateThisGameNoticeMessage must
            // be set before the dialog is shown.
            _notice = inputMessage as RateThisGameNoticeMessage;
        }

        public void Present(ViewPresentation type)
        {
            Singleton<ViewPresentationManager>.Instance.Push(ShowView, type, 0f);
        }

        void ShowView()
        {
            Belsavel.UI.Snapshotter.MainCanvasSnapshotter.PauseAndDisplay();

            ViewManagerRegistry.MainViewManager.Create<Dialog>("RateThisGameDialog",
                delegate(Dialog dialog) {
                    _dialog = dialog;
                    var rateThisGameNoticeView = _dialog.gameObject.GetComponent<RateThisGameNoticeView>();
                    rateThisGameNoticeView.Configure(new RateThisGameNoticeViewConfig() {
                        controller = this,
                        message = _notice
                    });
                    _dialog.SubscribeToViewEvents(this);
                    _dialog.GetOrAddComponent<AndroidBackDefaultHideBehavior>();
                    _dialog.GetOrAddComponent<SnapshotRemovalBehavior>();
                    _dialog.Show();
                }
            );
        }

        public void RateThisGame()
        {
            if(false == String.IsNullOrEmpty(_notice.url))
            {
                Application.OpenURL(_notice.url);
            }
            _dialog.Hide();
        }

        public void OnViewDismiss(GameObject view)
        {
            if(Singleton<ViewPresentationManager>.Instance != null)
            {
                Singleton<ViewPresentationManager>.Instance.Remove(ShowView);
            }
            _notice = null;
            view.GetComponent<Dialog>().UnsubscribeToViewEvents(this);
        }
    }
}

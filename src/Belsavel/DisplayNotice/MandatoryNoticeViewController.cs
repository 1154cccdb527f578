/*
 * Shows a mandatory notice in a dialog. Present queues ShowView with ViewPresentationManager.
 * ShowView creates the dialog, configures its view with this controller and the notice, subscribes
 * to its events and shows it. On dismissal the controller removes ShowView from the presentation
 * queue and unsubscribes, and the view's URL button calls back into OpenNoticeUrl.
 */
using System;
using UnityEngine;
using Belsavel.Core;
using Belsavel.UI;
using Belsavel.DisplayNotice.UI;

namespace Belsavel.DisplayNotice
{
    public class MandatoryNoticeViewController : INoticeViewController, IViewEventSubscriber, IViewDismissSubscriber
    {
        private MandatoryNoticeMessage _notice;

        public void SetNoticeMessage(INoticeMessage inputMessage)
        {
            // Any other notice type becomes null, which leaves the view blank with no URL button.
            _notice = inputMessage as MandatoryNoticeMessage;
        }

        public void Present(ViewPresentation type)
        {
            Singleton<ViewPresentationManager>.Instance.Push(ShowView, type, 0f);
        }

        void ShowView()
        {
            ViewManagerRegistry.MainViewManager.Create<Dialog>("MandatoryNoticeDialog",
                delegate(Dialog dialog) {
                    dialog.GetComponent<MandatoryNoticeView>().Configure(new MandatoryNoticeViewConfig() {
                        controller = this,
                        message = _notice
                    });
                    dialog.SubscribeToViewEvents(this);
                    dialog.Show();
                }
            );
        }

        public void OpenNoticeUrl()
        {
            if (_notice != null && false == String.IsNullOrEmpty(_notice.url))
            {
                Application.OpenURL(_notice.url);
            }
        }

        public void OnViewDismiss(GameObject view)
        {
            if (Singleton<ViewPresentationManager>.Instance != null)
            {
                // Removal uses the same method group that was passed to Push.
                Singleton<ViewPresentationManager>.Instance.Remove(ShowView);
            }
            view.GetComponent<Dialog>().UnsubscribeToViewEvents(this);
        }
    }
}

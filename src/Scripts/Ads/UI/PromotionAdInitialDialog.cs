/*
 * Presents the promotion ad dialog once a user is logged in: at Awake if already logged in, and
 * again on every later login success. Each presentation resets the previous presenter before
 * building a new one from PromotionAds.Dialog with this component's orientation.
 */
using UnityEngine;
using Belsavel.Core;
using API = Belsavel.Core.API;

namespace Belsavel.Ads.UI
{
    public class PromotionAdInitialDialog : MonoBehaviour
    {
        public PromotionAdDialogPresenter.DialogOrientation orientation;

        private PromotionAdDialogPresenter _dialogPresenter;

        private void Awake()
        {
            LoginController.OnLoginSuccess += HandleOnLoginSuccess;
            if (Singleton<LoginController>.Instance.isLoggedIn)
            {
                this.PresentInitialAdDialogIfNecessary();
            }
        }

        private void OnDestroy()
        {
            // The login event is static, so unsubscribing here stops it from calling into a
            // destroyed component.
            LoginController.OnLoginSuccess -= HandleOnLoginSuccess;
        }

        private void HandleOnLoginSuccess(API.IAPIRequest request, API.ResponseMessage response)
        {
            this.PresentInitialAdDialogIfNecessary();
        }

        private void PresentInitialAdDialogIfNecessary()
        {
            if (_dialogPresenter != null)
            {
                // Stops the earlier presenter's downloads and hides its dialog, so repeated logins
                // do not leave a second dialog behind.
                _dialogPresenter.Reset();
            }
            
            if (!Singleton<PromotionAds>.Instance.HasDialog)
            {
                return;
            }
            
            _dialogPresenter = new PromotionAdDialogPresenter(Singleton<PromotionAds>.Instance.Dialog);
            _dialogPresenter.Orientation = orientation;
            _dialogPresenter.ShowAdDialog();
        }
    }
}

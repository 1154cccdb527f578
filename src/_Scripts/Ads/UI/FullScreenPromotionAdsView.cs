/*
 * Shows a full-screen promotion with art matched to the device orientation, and forwards a tap to
 * the controller that launches or installs the promoted app. Configure must run first: it supplies
 * the controller that both the sprites and GoToApp read, and it re-arms the launch guard.
 */
using UnityEngine;
using UnityEngine.UI;
using Belsavel.Core;

namespace Belsavel.Ads.UI {
  public class FullScreenPromotionAdsView : PromotionAdsLauncher, IConfigurable<FullScreenPromotionAdsViewController> {
    // Set from the editor in prefab
    [SerializeField] private Image _backgroundImage;
    [SerializeField] private Button _closeButton;
    [SerializeField] private Button _goToAdButton;

    private FullScreenPromotionAdsViewController _controller;

    /// <summary>
    /// Guards GoToApp so that repeated taps launch only once per Configure call.
    /// </summary>
    private bool launching = false;

    public void Configure(FullScreenPromotionAdsViewController inputController) {
      _controller = inputController;
      launching = false;

      // Set image based on device orientation
      if (DeviceUtils.IsGamePortraitOrientation()) {
        _backgroundImage.sprite = _controller.backgroundSpritePortrait;
        _closeButton.image.sprite = _controller.closeButtonSpritePortrait;
      } else {
        _backgroundImage.sprite = _controller.backgroundSpriteLandscape;
        _closeButton.image.sprite = _controller.closeButtonSpriteLandscape;
      }
    }

    public void GoToApp() {
      if (!launching) {
        launching = true;

        PromotionAdDialog _currentDialogData = Singleton<PromotionAds>.Instance.Dialog;

        _controller.LaunchOrInstall(_currentDialogData);
      }
    }
  }
}

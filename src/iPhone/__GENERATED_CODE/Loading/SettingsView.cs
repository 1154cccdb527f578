/*
 * Shows the settings dialog: toggles for sound, music and hints, platform sign-in and Facebook
 * connect buttons, the player's support id and the app version. Configure reads current values
 * from SettingsViewController. It can run more than once, because the controller calls it again on
 * game context updates and after a successful platform sign-in. Toggle and button handlers forward
 * to the controller. The Facebook buttons are refreshed on Awake and on static login and logout
 * events, and OnDestroy unsubscribes from those events.
 */
using Belsavel.Core;
using Belsavel.Game;
using Belsavel.Social;
using Belsavel.UI;
using UnityEngine;
using UnityEngine.UI;

public class SettingsView : MonoBehaviour
{
    [SerializeField] private Toggle _soundsToggle;
    [SerializeField] private Toggle _musicToggle;
    [SerializeField] private Toggle _notificationsToggle;
    [SerializeField] private Toggle _hintsToggle;
    [SerializeField] private FontController _userId;
    [SerializeField] private Button _googlePlayButton;
    [SerializeField] private Button _googlePlayLogoutButton;
    [SerializeField] private Button _gameCenterButton;
    [SerializeField] private Button _fbConnectButton;
    [SerializeField] private Button _fbDisconnectButton;
    [SerializeField] private FontController _versionText;
    private SettingsViewController _controller;

    public SettingsView()
    {}

    #region Lifecycle

    /// <summary>
    /// Awake runs before Configure, so the Facebook buttons are set from the connection state
    /// alone, without a controller.
    /// </summary>
    private void Awake()
    {
        _googlePlayButton.gameObject.SetActive(false);
        _gameCenterButton.gameObject.SetActive(false);
        
        _googlePlayButton.gameObject.SetActive(true);

        UpdateFBButtons();
        // Static events keep this view's handlers registered until OnDestroy removes them, so the
        // two must stay paired.
        FBLoginLinker.OnServerFBLoginSuccess += Storm8FBLoginSuccess;
        FBLogoutLinker.OnServerFBLogoutSuccess += Storm8FBLogoutSuccess;
    }

    private void OnDestroy()
    {
        FBLoginLinker.OnServerFBLoginSuccess -= Storm8FBLoginSuccess;
        FBLogoutLinker.OnServerFBLogoutSuccess -= Storm8FBLogoutSuccess;
    }

    private void Storm8FBLoginSuccess(string[] _appRequestIds)
    {
        UpdateFBButtons();
    }

    private void Storm8FBLogoutSuccess()
    {
        UpdateFBButtons();
    }
    
    #endregion

    #region View Interface

    public void Configure(SettingsViewController inputController)
    {
        _controller = inputController;

        // The logout button is shown only while the platform reports the player as signed in;
        // Configure runs again after sign-in, which updates it.
        if (_controller.IsGooglePlayLoggedIn())
        {
            _googlePlayLogoutButton.gameObject.SetActive(true);
        }else
        {
            _googlePlayLogoutButton.gameObject.SetActive(false);
        }

        _soundsToggle.SetIsOn(_controller.IsSoundEffectsOn());
        _musicToggle.SetIsOn(_controller.IsMusicSoundOn());
        _hintsToggle.SetIsOn(_controller.IsHintsOn());
        
        // The support id uses a fixed English prefix, not a localized string.
        _userId.text = "Support ID: " + Singleton<UserInfo>.Instance.MobId;
        // For example, a version of 1.2.3 is shown as "v1.2.3".
        _versionText.text = string.Format("v{0}", Belsavel.Core.Initialization.AppConfig.Instance.Version);
    }

    public void SoundsToggled(bool enable)
    {
        _controller.SetSoundEffects(enable);
    }

    public void MusicToggled(bool enable)
    {
        _controller.SetMusicSound(enable);
    }

    public void NotificationsToggled(bool enable)
    {
        // No functionality, for now.
    }

    public void HintsToggled(bool enable)
    {
        _controller.SetHints(enable);
    }
    
    public void SocialPlatformButtonPressed()
    {
        _controller.OpenSocialPlatform();
    }

    public void SocialPlatformLogoutButtonPressed()
    {
        // The logout button is hidden as soon as sign-out is requested, without waiting for the
        // next Configure.
        _controller.OpenSocialPlatformLogout();
        _googlePlayLogoutButton.gameObject.SetActive(false);
    }

    public void HelpFaqPressed()
    {
        _controller.PresentFAQDialog();
    }

    private void UpdateFBButtons()
    {
        // Exactly one of the connect and disconnect buttons is active at a time, chosen from
        // FacebookHelper.IsConnected.
        if (Singleton<FacebookHelper>.Instance.IsConnected)
        {
            _fbConnectButton.gameObject.SetActive(false);
            _fbDisconnectButton.gameObject.SetActive(true);
        }
        else
        {
            _fbConnectButton.gameObject.SetActive(true);
            _fbDisconnectButton.gameObject.SetActive(false);
        }
    }

    public void FacebookConnectButtonPressed()
    {
        // Button visibility changes only when the login success event arrives, not when the button
        // is pressed.
        _controller.FacebookLogin();
    }

    public void FacebookDisconnectButtonPressed()
    {
        _controller.FacebookLogout();
    }
    #endregion
}

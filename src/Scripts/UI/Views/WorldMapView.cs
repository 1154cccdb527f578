using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Belsavel.UI;
using Belsavel.Core;
using Belsavel.Core.GameContext;
using Belsavel.Puzzle;
using Belsavel.Social;
using Soomla.Profile;

namespace Belsavel.Game.UI
{
    /// <summary>
    /// This class is contains the views for the heads up display and handles the user input.
    /// <para>
    /// This class is often the most effective place to initiate a change screens and present views.
    /// </para>
    /// </summary>
    public class WorldMapView : MonoBehaviour
    {
        [SerializeField] private UnityEngine.UI.Button _energyButton;
        [SerializeField] private UnityEngine.UI.Button _currencyButton;
        [SerializeField] private FontController _timerText;
        [SerializeField] private FontController _energyAmountText;
        [SerializeField] private FontController _currencyAmountText;
        [SerializeField] private GameObject _inboxGameObject;
        [SerializeField] private GameObject _inboxCountGameObject;
        [SerializeField] private FontController _inboxCount;
        [SerializeField] private GameObject _fbConnectGameObject;
        [SerializeField] private GameObject _infiniteEnergyImage;

        public GameObject questSliderHolder;

        private WorldMapViewController _controller;
        private WaitForSeconds _waitForSeconds;


        /// Cached values for currency to decrease redundant Text component manipulation.
        private int _cachedCurrency = -1;
        /// <summary>
        /// The cache starts at -1, so the first assignment of any non-negative amount always writes
        /// the text.
        /// </summary>
        private int Currency {
            set {
                if (value != _cachedCurrency) {
                    _cachedCurrency = value;
                    _currencyAmountText.text = _cachedCurrency.ToString();
                }
            }
        }
        /// Cached value for energy to decrease redundant Text component manipulation.
        private int _cachedEnergy = -1;
        private int Energy {
            set {
                if (value != _cachedEnergy) {
                    _cachedEnergy = value;
                    _energyAmountText.text = _cachedEnergy.ToString();
                }
            }
        }

        private void Awake()
        {
            // These are static events. Every subscription here has a matching removal in
            // OnDestroy, so a destroyed view is never invoked. Keep the two lists in step.
            FBLoginLinker.OnServerFBLoginSuccess += Storm8FBLoginSuccess;
            FBLogoutLinker.OnServerFBLogoutSuccess += Storm8FBLogoutSuccess;
            GameContextController.OnGameContextUpdated += HandleOnGameContextUpdated;
            // Gifting Service has FB Friend Details
            FBGiftingModel.SocialChanged += UpdateFBButtons;
            // Soomla Client is initialized
            ProfileEvents.OnSoomlaProfileInitialized += UpdateFBButtons;
        }

        private void Start()
        {
            // The buttons are refreshed once here because the events above may have fired before
            // this object existed, or may never fire.
            UpdateFBButtons();
            StartCoroutine(UpdateHeader());
        }

        private void OnDestroy()
        {
            FBLoginLinker.OnServerFBLoginSuccess -= Storm8FBLoginSuccess;
            FBLogoutLinker.OnServerFBLogoutSuccess -= Storm8FBLogoutSuccess;
            GameContextController.OnGameContextUpdated -= HandleOnGameContextUpdated;
            FBGiftingModel.SocialChanged -= UpdateFBButtons;
            ProfileEvents.OnSoomlaProfileInitialized -= UpdateFBButtons;
        }

        /// <summary>
        /// Function called by the controller to associate them so that they may communicate.
        /// The controller listens for changes and the view updates.
        /// </summary>
        /// <param name="inputController">The controller of this HUD.</param>
        public void Configure(WorldMapViewController inputController)
        {
            // Also called again on every game context update, so the header refreshes at once
            // instead of waiting for the next poll.
            _controller = inputController;
            Currency = _controller.GetCurrentCurrency();
            UpdateEnergyAmount();
            UpdateEnergyButton();
            UpdateTimerText();
        }

        /// <summary>
        /// This IEnumerator polls and update the energy, timerText, and currency to make effecient updates.
        /// </summary>
        private IEnumerator UpdateHeader()
        {
            // The wait comes before the first refresh, so nothing reads _controller until 0.8 s
            // after Start, which gives Configure time to run. The loop ends only when the
            // coroutine stops with this object.
            _waitForSeconds = new WaitForSeconds(0.8f);
            while (true)
            {
                yield return _waitForSeconds;
                UpdateEnergyAmount();
                UpdateEnergyButton();
                UpdateTimerText();
                Currency = _controller.GetCurrentCurrency();
            }
        }

        private void UpdateEnergyAmount()
        {
            // While infinite energy is active the count is not updated. The cached value keeps the
            // last number shown until the count is visible again.
            if (_controller.IsInfiniteEnergyActive())
            {
                _energyAmountText.gameObject.SetActive(false);
                _infiniteEnergyImage.SetActive(true);
            }
            else
            {
                Energy = _controller.GetCurrentEnergy();
                _energyAmountText.gameObject.SetActive(true);
                _infiniteEnergyImage.SetActive(false);
            }
        }

        private void UpdateEnergyButton()
        {
            // If energy is full, the buy button should be disabled.
            if (_controller.IsInfiniteEnergyActive() || _controller.IsEnergyFull())
            {
                // Infinite energy also disables the button, because nothing can be bought while it
                // lasts.
                _energyButton.interactable = false;
            }
            else
            {
                _energyButton.interactable = true;
            }
        }

        private void UpdateTimerText()
        {
            // If infinite energy is active or energy is NOT full, show the energy timer.
            if (_controller.IsInfiniteEnergyActive() || !_controller.IsEnergyFull())
            {
                _timerText.gameObject.SetActive(true);
                // During infinite energy this text is the time until it ends. Otherwise it is the
                // time until the next point of energy.
                _timerText.text = _controller.GetFormattedEnergyCountdownString();
            }
            else
            {
                _timerText.gameObject.SetActive(false);
            }
        }

        public void OnCurrencyButtonPressed()
        {
            _controller.ShowCurrencyStore();
        }

        public void OnEnergyButtonPressed()
        {
            _controller.ShowEnergyStore();
        }

        public void OnFacebookButtonPressed()
        {
            _controller.PressedFacebookButton();
        }

        public void OnInboxButtonPressed()
        {
            _controller.PressedInboxButton();
        }

        /// <summary>
        /// Called after login finishes on the server.
        /// </summary>
        /// <param name="_appRequestIds"> App request ids that were consumed by the server.</param>
        private void Storm8FBLoginSuccess(string[] _appRequestIds)
        {
            UpdateFBButtons();
        }

        private void Storm8FBLogoutSuccess()
        {
            UpdateFBButtons();
        }

        private void HandleOnGameContextUpdated(Dictionary<string, object> updatedKeys)
        {
            // Only changes to the "News" key refresh the inbox and connect buttons. Other keys are
            // ignored here.
            if (updatedKeys.ContainsKey("News"))
            {
                UpdateFBButtons();
            }
        }

        /// <summary>
        /// Exactly one of the inbox and connect objects is active at a time. The badge count is
        /// computed whether or not the user is connected.
        /// </summary>
        private void UpdateFBButtons()
        {
            // Update the on the map inbox icon, if connected.
            if (Singleton<FacebookHelper>.Instance.IsConnected)
            {
                _inboxGameObject.SetActive(true);
                _fbConnectGameObject.SetActive(false);
            }
            else
            {
                _inboxGameObject.SetActive(false);
                _fbConnectGameObject.SetActive(true);
            }

            var requests = PuzzleInboxRowData.ListFromRequestsAndGifts(
                Singleton<FBGiftingModel>.Instance.RequestEntries(),
                Singleton<FBGiftingModel>.Instance.AcceptAndResendGiftEntries(),
                false);

            // The badge is capped, e.g. 12 pending entries with a cap of 9 shows 9. A count of
            // zero hides the badge.
            int inboxCount = System.Math.Min(requests.Count, Singleton<AppConstants>.Instance.FacebookDialogConstants.maxInboxMessages);
            if (inboxCount > 0)
            {
                _inboxCountGameObject.SetActive(true);
                _inboxCount.text = inboxCount.ToString();
            }
            else
            {
                _inboxCountGameObject.SetActive(false);
            }
        }
    }
}

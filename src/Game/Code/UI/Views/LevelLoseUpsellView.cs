/*
 * Drives the lose screen that offers extra moves, in either a plain or a social-login variant.
 * Configure picks the variant, fills in the costs and currency, loads the penguin animation and
 * starts the snow effect. Accept, decline and connect buttons wait a fixed delay and then hand off
 * to the controller. A polling coroutine keeps the shown currency in step with the user's balance.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

using Belsavel.Core;
using Belsavel.UI;
using Belsavel.Energy;
using Belsavel.Audio;


namespace Belsavel.Game.UI
{
	public class LevelLoseUpsellView : UnityEngine.MonoBehaviour, IConfigurable<LevelCompletionViewController>
	{
		/// <summary>
		/// Seconds to wait after the decline animation is triggered before the level is lost.
		/// </summary>
		private const float _characterAnimationDeclinePostDelay = 2f;
		/// <summary>
		/// Seconds to wait after accepting, used both for adding moves and for the social connect.
		/// </summary>
		private const float _characterAnimationAcceptPostDelay = 2f;

		[SerializeField]
		private FontController _boostAmountText;

		[SerializeField]
		private FontController _boostCostText;

		[SerializeField]
		private FontController _fbBoostAmountText;

		[SerializeField]
		private FontController _fbBoostCostText;

		[SerializeField]
		private FontController _fbGemBonusText;

		[SerializeField]
		private FontController _closeToWinText;

		[SerializeField]
		private FontController _currencyAmount;

		[SerializeField]
		private GameObject _particles;

		[SerializeField]
		private GameObject _facebookView;

		[SerializeField]
		private GameObject _nonFacebookView;

		[SerializeField]
		private GameObject _animationPlaceholder;

		private LevelCompletionViewController _controller;
		/// <summary>
		/// Set only when the async prefab load completes; the boost and give-up handlers read its
		/// Animator, so they need that load to have finished.
		/// </summary>
		private GameObject _penguinPostGameLosePrefab;
		/// <summary>
		/// Last balance written to the text, compared against the live balance by the polling
		/// coroutine.
		/// </summary>
		private int _displayedFavorAmount;


		public void Configure(LevelCompletionViewController inputController)
		{
			_controller = inputController;

			// Configure upsell based on IF the user is already facebook connected or not
			if (AppFacebookHelper.Instance.ShouldAwardLoginIncentive() && !AppConstants.Instance.DisableUpsellFBIncentivization)
			{
				_facebookView.SetActive(true);
				_nonFacebookView.SetActive (false);

				// The amount to display is the base FB incentive, minus the normal move cost
				int fbGemBonus = AppConstants.Instance.FacebookInitialLoginBonusFavor () - _controller.GetExtraMovesCost ();
				// For example a bonus of 50 and a move cost of 10 shows "+40".
				_fbGemBonusText.text = string.Format ("+{0}", fbGemBonus);

				_fbBoostCostText.text = _controller.GetExtraMovesCost().ToString();
			}
			else
			{
				_facebookView.SetActive(false);
				_nonFacebookView.SetActive (true);

				_boostCostText.text = _controller.GetExtraMovesCost().ToString();
			}

			_closeToWinText.text = inputController.winCondition.CloseToWinText();

            _displayedFavorAmount = UserInfo.Instance.FavorAmount;
			_currencyAmount.text = _displayedFavorAmount.ToString();

            PrefabLoader.InstantiateOnObject(_animationPlaceholder, "PenguinPostGameLose", delegate(GameObject loadedObject){
                _penguinPostGameLosePrefab = loadedObject;
            });

			StartBlizzard ();
		}

		public void StartBlizzard()
		{
			AudioController.Instance.PlaySFX ("sfx_wind_heavy.wav", 1f, 0f);

            string particleName = AssetRegistry.Instance.GetAssetName("PENGUIN_LOSE_SNOW");

            PrefabLoader.InstantiateOnObject(_particles, particleName);
		}

		public void BoostButtonPressed()
		{
			// Hides the snow effect before the accept animation plays.
			_particles.SetActive (false);

			Animator boostGameAnimator = _penguinPostGameLosePrefab.GetComponent<Animator> ();
			boostGameAnimator.SetTrigger ("PenguinPostGameLoseAccept");

			StartCoroutine (AddMovesWithDelay (_characterAnimationAcceptPostDelay));
		}

		private IEnumerator AddMovesWithDelay(float time)
		{
			yield return new WaitForSeconds(time);
			_controller.AddMoves();
		}

		public void GiveUpButtonPressed()
		{
			Animator boostGameAnimator = _penguinPostGameLosePrefab.GetComponent<Animator> ();
			boostGameAnimator.SetTrigger ("PenguinPostGameLoseDecline");

			StartCoroutine (LoseLevelWithDelay (_characterAnimationDeclinePostDelay));
		}

		public void CurrencyShopButtonPressed()
		{
			_controller.ShowCurrencyShop ();
		}

		/// <summary>
		/// Starts the polling coroutine; each call starts another one.
		/// </summary>
		public void StartUpdateCurrencyCoroutine()
		{
			StartCoroutine (UpdateCurrencyAmount ());
		}

		private IEnumerator LoseLevelWithDelay(float time)
		{
			yield return new WaitForSeconds(time);
			_controller.LoseLevel();
		}

		public void UpsellFacebookConnectButtonPressed()
		{
			// Waits the same delay as accepting, but fires no animator trigger first.
			StartCoroutine (FacebookConnectWithDelay (_characterAnimationAcceptPostDelay));
		}

		private IEnumerator FacebookConnectWithDelay(float time)
		{
			yield return new WaitForSeconds(time);

			_controller.FacebookConnectAndAddMoves();
		}

		private IEnumerator UpdateCurrencyAmount()
		{
			// One WaitForSeconds instance is reused for every tick of the loop.
			WaitForSeconds toWait = new WaitForSeconds(1.0f);

			// Runs until Unity stops the coroutine, such as when this object is destroyed or
			// deactivated.
			while(true)
			{
				yield return toWait;

                // The text is rewritten only when the balance has changed since the last tick.
                if (_displayedFavorAmount != UserInfo.Instance.FavorAmount)
                {
                    _displayedFavorAmount = UserInfo.Instance.FavorAmount;
                    _currencyAmount.text = _displayedFavorAmount.ToString();
                }
			}
		}
	}

}

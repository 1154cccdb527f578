/*
 * Displays the energy store dialog and forwards its buttons to EnergyStoreViewController.
 * Configure sets the refill cost and chooses between the ask-friends panel and the Facebook
 * connect panel, with an optional reward line. Update runs every frame. It refreshes the energy
 * count, life toggles and refill timer from the controller, then asks the controller to close the
 * dialog once energy is full.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Belsavel.CurrencyShop;
using Belsavel.Social;
using Belsavel.UI;
using Belsavel.Core;

namespace Belsavel.Game
{
    public class EnergyStoreView : MonoBehaviour, IConfigurable<EnergyStoreViewController>
    {
        [SerializeField]
        private FontController  _currentEnergyText;
        [SerializeField]
        private FontController  _energyRefillText;
        [SerializeField]
        private FontController  _energyCostText;
        [SerializeField]
        private GameObject      _askFriendsView;
        [SerializeField]
        private GameObject      _fbConnectView;
        [SerializeField]
        private GameObject      _fbConnectRewardView;
        [SerializeField]
        private FontController  _fbConnectRewardText;

        [SerializeField]
        private List<Toggle>     _lives;

        private EnergyStoreViewController _controller;

        public void Configure( EnergyStoreViewController inputController )
        {
            _controller = inputController;

            _energyCostText.text = _controller.EnergyItemCost().ToString();

            // Connected players see only the ask-friends panel. Others see the connect panel and,
            // when the login incentive applies, the reward line.
            if( FacebookHelper.Instance.IsConnected )
            {
                _fbConnectView.SetActive( false );
                _fbConnectRewardView.SetActive( false );
                _askFriendsView.SetActive( true );
            }
            else
            {
                _fbConnectView.SetActive( true );
                _askFriendsView.SetActive( false );
                if( AppFacebookHelper.Instance.ShouldAwardLoginIncentive() == true )
                {
                    _fbConnectRewardView.SetActive( true );
                    // The reward shown is the login bonus minus the refill cost, e.g. bonus 50 and
                    // cost 10 show +40, because connecting with the incentive buys a refill right
                    // after login.
                    _fbConnectRewardText.text = string.Format( "+{0}", AppConstants.Instance.FacebookInitialLoginBonusFavor() - _controller.EnergyItemCost() );
                }
                else
                {
                    _fbConnectRewardView.SetActive( false );
                }
                
            }
        }

        public void ConfirmPurchase()
        {
            _controller.BuyEnergy();
        }

        public void ConfirmInfiniteEnergyPurchase()
        {
            _controller.BuyInfiniteEnergy();
        }

        public void FacebookConnectButtonPressed()
        {
            _controller.FacebookConnectAndBuyEnergy();
        }

        public void CancelPurchase()
        {
            _controller.CancelPurchase();
        }

        public void AskFriendsButtonPressed()
        {
            _controller.ShowRequestLivesDialog();
        }

        private void Update()
        {
            if( _currentEnergyText != null )
            {
                _currentEnergyText.text = _controller.CurrentEnergyAsString();
            }

            // Update liveslots
            if( _lives.Count > 0 )
            {
                int currentEnergy = _controller.CurrentEnergy();
                // E.g. with energy 3 and five toggles, the first three are turned on and the last
                // two off.
                for( int i = 0; i < _lives.Count; ++i )
                {
                    // index + 1 because 0 lives is assumed
                    _lives[i].isOn = ( i + 1 <= currentEnergy );
                }
            }

            _energyRefillText.text = _controller.TimeToNextEnergy();

            // Checked every frame, so the dialog closes as soon as energy reaches the maximum,
            // however it got there.
            _controller.HideViewIfFull();
        }
    }
}

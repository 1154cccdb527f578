/*
 * Runs the energy store dialog: it shows the dialog, supplies the texts its view reads each frame,
 * and buys a refill or infinite energy through ItemManager. Present shows the dialog at once,
 * using dialogName as the prefab. Each purchase outcome first hides the dialog and then calls the
 * matching public action; infinite energy reports success through its own action. The Facebook
 * connect path logs in and then either buys a refill a frame later or reconfigures the view.
 */
using System;
using System.Collections;
using UnityEngine;
using Belsavel.CurrencyShop;
using Belsavel.Currency;
using Belsavel.UI;
using Belsavel.Core;
using Belsavel.Social;
using Belsavel.Energy;
using Belsavel.Shop;

namespace Belsavel.Game
{
    public class EnergyStoreViewController
    {
        public string dialogName;

        public Action PostPurchaseSuccessAction = () => {};
        public Action PostPurchaseCancelAction  = () => {};
        public Action PostPurchaseErrorAction   = () => {};
        public Action PostInfiniteEnergySuccessAction = ()=> {};

        private Dialog _dialog;
        /// <summary>
        /// -1 never equals a real count, so the first non-infinite read builds the string. Infinite
        /// mode resets it to -1 so the count string is rebuilt when that mode ends, even if the
        /// count is unchanged.
        /// </summary>
        private int    _cachedEnergy = -1;
        private TimeSpan _cachedTimerTimeSpan;
        private string _cachedTimerString;
        private string _cachedEnergyString;

        public static void Present( EnergyStoreViewController controller )
        {
            controller.ShowView();
        }

        private void ShowView()
        {
            Belsavel.UI.Snapshotter.MainCanvasSnapshotter.PauseAndDisplay();
            ViewManagerRegistry.MainViewManager.Create<Dialog>( dialogName, ( dialog ) =>
            {    
                _dialog = dialog;
                _dialog.gameObject.SetActive(true);

                EnergyStoreView view = dialog.gameObject.GetComponent< EnergyStoreView >();
                view.Configure( this );

                dialog.GetOrAddComponent<AndroidBackDefaultHideBehavior>();
                dialog.GetOrAddComponent<SnapshotRemovalBehavior>();

                dialog.Show();
            } );
        }

        public AppItemMessage EnergyItem()
        {
            return AppItemList.Instance.LoadById(AppConstants.Instance.EnergyRefillItemId);
        }

        public AppItemMessage InfiniteEnergyItem()
        {
            return AppItemList.Instance.LoadById(AppConstants.Instance.InfiniteEnergyItemId);
        }

        public string TimeToNextEnergy()
        {
            var timeToNextEnergy = TimeSpan.FromSeconds( EnergyManager.Instance.TimeUntilNextEnergy() );
            
            // The string is rebuilt only when the remaining time changes, so the per-frame calls
            // from the view do not format it again.
            if( !timeToNextEnergy.Equals( _cachedTimerTimeSpan ) )
            {
                _cachedTimerTimeSpan    = timeToNextEnergy;
                // Minutes and Seconds are components, not totals, e.g. 125 seconds gives 2 and 5.
                _cachedTimerString      = string.Format( AppStrings.Instance.StringForKey( "ENERGY_RECOVER_TIME" ), timeToNextEnergy.Minutes, timeToNextEnergy.Seconds );
            }

            return _cachedTimerString;
        }

        public int CurrentEnergy()
        {
            return EnergyManager.Instance.Energy();
        }

        public string CurrentEnergyAsString()
        {
            if( EnergyManager.Instance.IsInfiniteEnergyActive() )
            {
                _cachedEnergyString = "∞";
                _cachedEnergy       = -1;
            }
            else
            {
                int currentEnergy = CurrentEnergy();
                if( _cachedEnergy != currentEnergy )
                {
                    _cachedEnergy       = currentEnergy;
                    _cachedEnergyString = _cachedEnergy.ToString();
                }
            }
            
            return _cachedEnergyString;    
        }

        public int EnergyItemCost()
        {
            return EnergyItem().favorCost;
        }

        public IEnumerator BuyEnergyAfterFrame()
        {
            // Wait until we know if we should show the ad widget on top left corner or not
            yield return null;

            BuyEnergy();
        }

        public void BuyEnergy()
        {
            // Buys one refill. On success the item's bonusAmount, truncated to an int, is added to
            // energy before the dialog hides and the success action runs.
            ItemManager.BuyItem( AppConstants.Instance.EnergyRefillItemId, 1, () =>
            {
                    EnergyManager.Instance.AddToEnergy( (int) (EnergyItem().bonusAmount), false );
                    HideDialog();
                    PostPurchaseSuccessAction();
            }, () =>
            {
                HideDialog();
                PostPurchaseErrorAction();
            }, () =>
            {
                HideDialog();
                PostPurchaseCancelAction();
            } );
        }

        public void BuyInfiniteEnergy()
        {
            ItemManager.BuyItem( AppConstants.Instance.InfiniteEnergyItemId, 1, () =>
            {
                // The bonusAmount, truncated to an int, goes to StartInfiniteEnergy, and success
                // is reported through PostInfiniteEnergySuccessAction instead of
                // PostPurchaseSuccessAction.
                EnergyManager.Instance.StartInfiniteEnergy( (int) (InfiniteEnergyItem().bonusAmount) );
                HideDialog();
                PostInfiniteEnergySuccessAction();
            }, () =>
            {
                HideDialog();
                PostPurchaseErrorAction();
            }, () =>
            {
                HideDialog();
                PostPurchaseCancelAction();
            } );
        }

        public void CancelPurchase()
        {
            HideDialog();

            PostPurchaseCancelAction();
        }

        public void FacebookConnectAndBuyEnergy()
        {
            // The incentive is checked before login, so the path taken reflects the state before
            // connecting.
            if( AppFacebookHelper.Instance.ShouldAwardLoginIncentive() == true )
            {
                AppFacebookHelper.Instance.Login( () =>
                {
                    // The coroutine runs on the dialog and delays the refill purchase by one
                    // frame.
                    _dialog.StartCoroutine(BuyEnergyAfterFrame());
                } );
            }
            else
            {
                // Running Configure again makes the view re-check the connection state and redraw
                // its panels.
                AppFacebookHelper.Instance.Login( () =>
                {
                    // The view needs to be updated, since it doesn't re-evaluate for light weight popup behind the scene
                    _dialog.GetComponent<EnergyStoreView>().Configure(this);
                } );
            }
        }

        private void HideDialog()
        {
            // Skips hiding before the dialog exists; Unity's overloaded null checks also treat a
            // destroyed dialog or game object as null.
            if ( _dialog != null && _dialog.gameObject != null )
            {
                _dialog.Hide();
            }
        }

        public void ShowRequestLivesDialog()
        {
            SocialDialogHelper.ShowDialogWithType( SocialDialogType.AskForLives, ViewPresentation.Immediate );
        }

        public void HideViewIfFull()
        {
            // The view calls this every frame. Below the maximum nothing happens; otherwise the
            // dialog is hidden on each call.
            if ( EnergyManager.Instance.Energy() < EnergyManager.Instance.MaxEnergy() )
            {
                return;
            }

            HideDialog();
        }
    }
}

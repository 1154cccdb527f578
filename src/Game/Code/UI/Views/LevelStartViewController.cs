/*
 * Presents and manages the pre-level dialog. Present queues ShowView with the presentation
 * manager; ShowView creates the orientation-specific dialog, configures its view and subscribes to
 * its events. A rotation marks the dialog to hide without animation, and dismissal then presents
 * it again. _startingGameplay keeps a recording running when dismissal comes from starting the
 * level, and is discarded otherwise. Hiding cleans up the boost views and removes the listeners.
 */
using Belsavel.Core;
using Belsavel.Energy;
using Belsavel.Game.UI;
using Belsavel.Levels;
using Belsavel.UI;
using Belsavel.UI.Snapshotter;
using UnityEngine;

namespace Belsavel.Game
{
	public class LevelStartViewController : IViewEventSubscriber, IViewShowBeginSubscriber, IViewHideBeginSubscriber, IViewDismissSubscriber
	{
        public int regionId;
        public AppLevelDataMessage levelDataMessage;
		public LevelProgressMessage levelProgress;
		private Dialog _dialog;
		/// <summary>
		/// Set by an orientation change so the next dismissal re-presents the dialog.
		/// </summary>
		private bool _isRotating;
		private BoostsViewController _boostsViewController;
		/// <summary>
		/// True once PlayLevel runs; reset each time the dialog is created.
		/// </summary>
		private bool _startingGameplay;

		public static void Present(LevelStartViewController controller, ViewPresentation type)
		{
			Singleton<ViewPresentationManager>.Instance.Push(controller.ShowView, type);
		}

		private void ShowView()
		{
			MainCanvasSnapshotter.PauseAndDisplay ();

			// The dialog prefab name follows the orientation at creation time, so a re-present
			// after rotation picks the other layout.
			string dialogName = DeviceUtils.IsGamePortraitOrientation () 
				? "LevelStartDialog" 
				: "LevelStartDialogLandscape";

			ViewManagerRegistry.MainViewManager.Create<Dialog> (dialogName, delegate(Dialog dialog) {
                _dialog = dialog;

				LevelStartView levelStartView = _dialog.gameObject.GetComponent<LevelStartView>();
				
				levelStartView.Configure(this);

                _dialog.SubscribeToViewEvents(this);

				// Gives the Android back button the default hide behavior and removes the canvas
				// snapshot paused just before.
				_dialog.gameObject.GetOrAddComponent<AndroidBackDefaultHideBehavior>();
				_dialog.gameObject.GetOrAddComponent<SnapshotRemovalBehavior>();
				AddListeners();
				_startingGameplay = false;
                _dialog.Show();
			});
		}

		public void SetupBoosts(GameObject boostsHolder)
		{
			_boostsViewController = new BoostsViewController () 
			{
                boostsHolder = boostsHolder,
                boostPurchaseViewPrefabName = "BoostPreGamePurchaseView",
				boostViewPrefabName = "PuzzleBoostView",
				itemIds = levelDataMessage.preGameItemIds
			};

			BoostsViewController.Present(_boostsViewController);

			// Paired with the unsubscription in RemoveListeners when the dialog starts hiding.
			BoostController.Instance.OnBoostsUpdatedEvent += _boostsViewController.OnBoostsUpdatedCallback;
		}

		public void SetupLeaderboard(LevelsLeaderboardView leaderboardView)
		{
			AppFacebookHelper.Instance.SetupLeaderboard (leaderboardView, levelDataMessage.levelData.levelId);
		}

        private void AddListeners()
        {
            Singleton<DeviceOrientationEventManager>.Instance.DeviceOrientationChanged += OnDeviceOrientationChanged;            
        }

		private void RemoveListeners()
        {
			BoostController.Instance.OnBoostsUpdatedEvent -= _boostsViewController.OnBoostsUpdatedCallback;
            Singleton<DeviceOrientationEventManager>.Instance.DeviceOrientationChanged -= OnDeviceOrientationChanged;
		}

		void OnDeviceOrientationChanged()
		{
			// The dialog is marked to hide without animation before it is dismissed and rebuilt.
			_dialog.gameObject.GetOrAddComponent<DialogHideWithoutAnimation> ();
			_isRotating = true;
		}

		public void OnViewDismiss(GameObject view)
		{
			if (Singleton<ViewPresentationManager>.Instance != null)
			{
				// Removes the queued ShowView so the presentation manager moves on.
				Singleton<ViewPresentationManager>.Instance.Remove(ShowView);
			}

			view.GetComponent<Dialog> ().UnsubscribeToViewEvents (this);

			// Leaving the dialog any way other than starting the level discards a recording in
			// progress.
			if (!_startingGameplay && ReplayKitUtils.IsCurrentlyRecording()) {
				StopAndDiscardRecording ();
			}

			if(_isRotating)
			{
				// 'present' is badly named in this case, since we are showing the already-initalized		
				// dialog immediately and not deferring it via the ViewPresentationManager.
				LevelStartViewController.Present(this, ViewPresentation.Immediate);
				_isRotating = false;
			}
		}

		public void OnViewShowBegin(GameObject view)
		{
			LevelStartView levelStartView = view.GetComponent<LevelStartView> ();
			if (levelStartView != null && levelStartView.leaderboardView != null) 
			{
				SetupLeaderboard (levelStartView.leaderboardView);
			}
		}

		public void OnViewHideBegin(GameObject view)
		{			
			if(_boostsViewController != null)
			{
				_boostsViewController.Cleanup();	
			}
             
			RemoveListeners();
		}

		public string GetLevelDescriptionText()
		{
			LevelType levelType = levelDataMessage.appLevel.goal.levelType;

            switch (levelType)
            {
                case LevelType.Recipe:                    
                    return AppStrings.Instance.StringForKey("LEVEL_START_PRE_GAME:RECIPE_MODE_TEXT");
                case LevelType.Boss:
                    return AppStrings.Instance.StringForKey ("LEVEL_START_PRE_GAME:BOSS_MODE_TEXT");
                    case LevelType.Glass:
                    return AppStrings.Instance.StringForKey ("LEVEL_START_PRE_GAME:GLASS_MODE_TEXT");
                    case LevelType.Drop:
                    return AppStrings.Instance.StringForKey ("LEVEL_START_PRE_GAME:DROP_MODE_TEXT");
                default:
                    // Level types without a key, such as Glass or Drop being absent from the list,
                    // would get an empty string; only Recipe, Boss, Glass and Drop have text.
                    return string.Empty;
            }
		}

		public int GetNumberOfStars()
		{
			// No progress record counts as zero stars.
			return (levelProgress == null) ? 0 : levelProgress.stars;
		}

		public bool CanPlayLevel()
		{
			// For example energy 3 against a cost of 5 returns false unless infinite energy is
			// active.
			if (!EnergyManager.Instance.IsInfiniteEnergyActive() && EnergyManager.Instance.Energy () < levelDataMessage.levelData.energyCost) 
			{
				return false;
			}

			return true;
		}

		public bool IsReplayKitAvailable()
		{
			return ReplayKitUtils.IsReplayKitAvailable (levelDataMessage.LevelData.levelId);
		}

		public bool IsRecording()
		{
			return ReplayKitUtils.IsCurrentlyRecording ();
		}

		public void StartRecording()
		{
			// ReplayKit monkeys around with the audio, so make sure we restore it afterwards
			float originalAudioLevel = AudioListener.volume;
			ReplayKitUtils.StartRecording (false);
			AudioListener.volume = originalAudioLevel;
		}

		public void StopAndDiscardRecording()
		{
			// ReplayKit monkeys around with the audio, so make sure we restore it afterwards
			float originalAudioLevel = AudioListener.volume;
			ReplayKitUtils.StopAndDiscardRecording (false);
			AudioListener.volume = originalAudioLevel;
		}

		public void PlayLevel()
		{
			// Set before the dialog is dismissed so OnViewDismiss keeps the recording.
			_startingGameplay = true;

            if (_dialog != null)
            {
                // The dialog is destroyed 0.3 seconds later without its hide animation while the
                // game scene loads.
                _dialog.gameObject.AddComponent<DialogHideWithoutAnimation> ().destructionDelay = 0.3f;
            }

            ApplicationController.Instance.TransitionToGame (levelDataMessage.levelData.levelId, regionId);
		}

		public void ShowOutOfEnergyDialog()
		{
			EnergyStoreViewController energyStoreViewController = new EnergyStoreViewController ();
			energyStoreViewController.dialogName = "OutOfEnergyDialog";

			// A purchase of energy or of infinite energy starts the level straight away.
			energyStoreViewController.PostPurchaseSuccessAction = delegate()
			{
				PlayLevel ();
			};

			energyStoreViewController.PostInfiniteEnergySuccessAction = delegate()
			{
				PlayLevel ();
			};

			energyStoreViewController.PostPurchaseErrorAction = delegate ()
			{				
				// Do nothing on error - This should not happen due to the server authoritative nature of purchase flow
			};

			EnergyStoreViewController.Present (energyStoreViewController);
		}
	}
}

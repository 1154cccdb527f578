/*
 * Records the outcome of a finished puzzle level. DoFinishLevelActions works out the stars and an
 * early-leave flag, sends a finish-level change event, and updates level progress and unlocks. On
 * a win it also adds the level's energy cost back, raises the user's level and experience, and
 * broadcasts a completion event. It then clears boosts, reports to the social platform and saves
 * the user to the offline cache. Per-level attempt counts persist in PlayerPrefs as a
 * Base64-encoded serialized dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Belsavel.Core;
using Belsavel.Core.ChangeEvents;
using Belsavel.Core.GameContext;
using Belsavel.Core.Protobuf;
using Belsavel.Events;
using Belsavel.BackendServices;
using Belsavel.Puzzle;
using Belsavel.Game.ChangeEvents;
using Belsavel.Social;

namespace Belsavel.Game
{
	public class FinishLevel
	{
		public const string PLAYER_PREF_ATTEMPS_KEY = "playerPrefAttempsKey";
		public AppPuzzleGame game;
		public PuzzleLevelProgressDictionary levelProgressDictionary;
		public Belsavel.Energy.IEnergyManager energyManager;
		public AppBoardLevelState levelState;
		
		IntToIntDictionaryMessage _levelIdToAttempts;
	
		
		/// <summary>
		/// Loaded from PlayerPrefs on first access and cached; later writes update the cache and
		/// then save it back to PlayerPrefs.
		/// </summary>
		IntToIntDictionaryMessage _LevelIdToAttempts
		{
			get
			{
				if (_levelIdToAttempts == null)
				{
					var data = PlayerPrefs.GetString(PLAYER_PREF_ATTEMPS_KEY);
					_levelIdToAttempts = new IntToIntDictionaryMessage();
					_levelIdToAttempts.Deserialize(System.Convert.FromBase64String(data));
				}
				return _levelIdToAttempts;
			}
		}
		
		public void DoFinishLevelActions(bool won)
		{
			// Without a game or score calculator, nothing is recorded, sent or saved.
			if (game == null || game.ScoreCalculator == null)
			{
				return;
			}
			
			int levelId = game.levelData.LevelData.levelId;
			int score = game.ScoreCalculator.Score;
			
			bool leaveGameEarly = false;
			// A win scores at least 1 star and a loss with no moves made gets -1. A loss with
			// moves still left is flagged as leaving early, and any other loss keeps 0.
			int stars = 0;
			if (won)
			{
				stars = Mathf.Max(game.Stars(), 1);
			}
			else if (game.movesMade == 0)
			{
				stars = -1;
			}
			else if (game.movesLeft > 0)
			{
				leaveGameEarly = true;
			}
			
			SendFinishLevelChangeEventMessage(levelId, score, stars, leaveGameEarly);
			
			// Read before the update so that the experience gain below uses the earlier best; 1
			// star before and 3 now adds 2 experience.
			int previousStars = levelProgressDictionary.StarsForLevel(levelId);
			levelProgressDictionary.UpdateLevelProgressForLevel(levelId, score, stars);
			levelProgressDictionary.UnlockLevels(PuzzleLevelDataDictionary.Instance);
			
			if (won)
			{
				
				energyManager.AddToEnergy(game.levelData.levelData.energyCost, false);
				
				// Only the first entry of FurthestLevels is compared with the user's level; a
				// higher value raises the level and starts package downloads.
				List<int> bestLevelInfo = PuzzleLevelDataDictionary.Instance.FurthestLevels(levelProgressDictionary);
				if (UserInfo.Instance.Level < bestLevelInfo[0])
				{
					UserInfo.Instance.Level = bestLevelInfo[0];
					PackageManager.Instance.StartDownloading();
				}
				
				if (stars > previousStars)
				{
					int difference = stars - previousStars;
					UserInfo.Instance.Experience += difference;
				}
				
				CompletePuzzleLevelEvent completeLevelEvent = new CompletePuzzleLevelEvent(levelId.ToString(), stars, score);
				EventManager.BroadcastEvent(completeLevelEvent);
			}
			
			BoostController.Instance.ClearAllBoosts();
			
			DoSocialPlatformActions(levelId);
			
			BugsnagExtensions.Instance.LeaveBreadcrumb(string.Format ("FinishLevel: LevelId:{0}, Won:{1}", levelId, won));
			
			GameContextController.SaveUserToOfflineCache();
		}
	
		void SendFinishLevelChangeEventMessage(int levelId, int score, int stars, bool leftGameEarly)
		{
			FinishLevelChangeEventMessage finishLevelChangeEvent = new FinishLevelChangeEventMessage();
			finishLevelChangeEvent.levelNumber = levelId;
			finishLevelChangeEvent.score = score;
			finishLevelChangeEvent.stars = stars;
			finishLevelChangeEvent.leftGameEarly = leftGameEarly;
	
			if (levelState != null)
			{
				finishLevelChangeEvent.movesMade = levelState.movesMadeAtWin;
				finishLevelChangeEvent.timesReshuffled = levelState.timesReshuffled;
				finishLevelChangeEvent.resourcesAtEndOfGame = levelState.movesLeftAtWin;
				finishLevelChangeEvent.allItemsUsed = levelState.allItemsUsed;
				finishLevelChangeEvent.allPaidItemsUsed = levelState.allPaidItemsUsed;
			}
			// The reported attempts include this one when moves were made: a stored 2 with moves
			// made reports 3 and saves 3.
			int attemps = GetAttempsForLevelId(levelId);
			if (game != null)
			{
				if(game.WinCondition != null)
				{
					finishLevelChangeEvent.winConditionRemaining = game.WinCondition.WinConditionRemaining();
					finishLevelChangeEvent.goalProgress = game.WinCondition.GoalProgress();
				}
				
				finishLevelChangeEvent.seed = game.LevelSeed;
				finishLevelChangeEvent.goalType = (int)game.GetLevelType();
				finishLevelChangeEvent.revision = game.levelData.appLevelRevision;
				finishLevelChangeEvent.startingMoves = game.levelData.appLevel.resourceAmount;
				
				if (game.movesMade > 0)
				{
					attemps++;
					AddAttemptForLevelId(levelId);
				}
			}
			
			finishLevelChangeEvent.attempts = attemps;
			
			ChangeEventController.Instance.AddChangeEvent(finishLevelChangeEvent);
			ChangeEventController.Instance.cantSendOnTimer = false;
		}
		
		void DoSocialPlatformActions(int levelId)
		{
			// Each platform call sits in its own try block, so a failure in one still lets the
			// others run; caught exceptions are discarded.
			try
			{
				SocialPlatformUtils.Instance.ReportScore(levelProgressDictionary.MaxHighScore(), SocialPlatform.Instance.LeaderboardId, delegate (bool result)
				{
				});
			}
			catch (Exception e)
			{
			}

			try
			{
				if (SocialPlatform.Instance.LevelAchievementIds != null)
				{
					// Unlocks every level achievement whose key is at or below this level id; keys
					// 10 and 20 with level 15 unlock only the first.
					foreach (KeyValuePair<int, string> record in SocialPlatform.Instance.LevelAchievementIds)
					{
						if (record.Key <= levelId)
						{
							SocialPlatformUtils.Instance.UnlockAchievement(record.Value, null);
						}
					}
				}
			}
			catch (Exception e)
			{
			
			}

			try
			{
				if (SocialPlatform.Instance.StarAchivementIds != null)
				{
					int totalStars = levelProgressDictionary.TotalStars();
					// The same rule as above, checked against the total stars over all levels.
					foreach (KeyValuePair<int, string> record in SocialPlatform.Instance.StarAchivementIds)
					{
						if (record.Key <= totalStars)
						{
							SocialPlatformUtils.Instance.UnlockAchievement(record.Value, null);
						}
					}
				}
			}
			catch (Exception e)
			{

			}
		}
		
		void AddAttemptForLevelId(int levelId)
		{
			int att = GetAttempsForLevelId(levelId) + 1;
			_LevelIdToAttempts.data[levelId] = att;
			
			PlayerPrefs.SetString(PLAYER_PREF_ATTEMPS_KEY, System.Convert.ToBase64String(_LevelIdToAttempts.Serialize()));
		}
		
		int GetAttempsForLevelId(int levelId)
		{
			// A level with no entry yields the int default, 0.
			return _LevelIdToAttempts.data.GetValueOrDefault(levelId);
		}
    }
}

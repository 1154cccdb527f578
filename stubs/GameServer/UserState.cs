// Stand-in for the game server behind api.php: the one user's state and the change events applied to it.
using System;
using System.Collections.Generic;
using System.Linq;
using Belsavel.Core;
using Belsavel.Core.API;
using Belsavel.Core.ChangeEvents;
using Belsavel.Core.Context;
using Belsavel.Core.GameContext;
using Belsavel.Game;
using Belsavel.Game.ChangeEvents;
using Belsavel.Items;
using Belsavel.Levels;
using Belsavel.PerformanceTracking.ChangeEvents;
using Belsavel.Puzzle.User;
using Belsavel.Core.Protobuf;
using Belsavel.Social;
using Belsavel.Social.ChangeEvents;
using Belsavel.Shop;
using Belsavel.Tutorials;
using System.Text.Json;

namespace GameServer
{
	public partial class UserState
	{
		public UserState(Dictionary<string, ProtobufMessage> models, Dictionary<string, ProtobufMessage> systemModels)
		{
			Models = models;
			SystemModels = systemModels;
			Attempts = new Dictionary<int, int>();
			EventLog = new List<string>();
			ConnectionErrors = new List<string>();
			PerformanceReports = new List<string>();
			CreditedOrders = new HashSet<string>();
		}

		// The server's clock: the real time, moved forward when the device's clock is ahead (a change event stamped later), as the player's `wait` moves it.
		public long ClockOffset { get; set; }
		public long Now
		{
			get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds() + ClockOffset; }
		}
		// The store orders whose gems were credited.
		public HashSet<string> CreditedOrders { get; private set; }

		// The last change event version applied; the client numbers its next event one above.
		public uint ChangeEventVersion { get; set; }
		public Dictionary<string, ProtobufMessage> Models { get; private set; }
		public List<string> EventLog { get; private set; }
		public List<string> ConnectionErrors { get; private set; }
		public List<string> PerformanceReports { get; private set; }
		public Dictionary<string, ProtobufMessage> SystemModels { get; private set; }
		// The attempts the client counted at each level's last finish.
		public Dictionary<int, int> Attempts { get; private set; }

		public UserInfoMessage UserInfo
		{
			get
			{
				ProtobufMessage model;
				Models.TryGetValue("UserInfo", out model);
				IUserInfoMessage userInfo = model as IUserInfoMessage;
				return userInfo != null ? userInfo.UserInfo : null;
			}
		}

		public AppUserInfoMessage AppUserInfo
		{
			get
			{
				ProtobufMessage model;
				Models.TryGetValue("UserInfo", out model);
				return model as AppUserInfoMessage;
			}
		}

		public Dictionary<int, object> Levels
		{
			get { return ((LevelDataDictionaryMessage)SystemModels[ServerData.LevelsModelKey]).data; }
		}

		public AppConstantsMessage Constants
		{
			get { return SystemModels["AppConstants"] as AppConstantsMessage; }
		}

		public LevelProgressMessage ProgressForLevel(int levelId)
		{
			object progress = null;
			AppUserInfo?.levelProgress.data.TryGetValue(levelId, out progress);
			ILevelProgressMessage levelProgress = progress as ILevelProgressMessage;
			return levelProgress != null ? levelProgress.LevelProgress : null;
		}

		// Null when the events' versions follow the user's version one by one, else what is wrong.
		public string CheckVersions(SelfDescribingProtobufMessage[] changeEvents)
		{
			uint expected = ChangeEventVersion + 1;
			foreach (SelfDescribingProtobufMessage changeEvent in changeEvents)
			{
				uint version = VersionOf(changeEvent);
				if (version != expected)
				{
					return "change event " + ShortName(changeEvent.type) + " has version " + version + ", the server expects " + expected;
				}

				expected++;
			}

			return null;
		}

		public static uint VersionOf(SelfDescribingProtobufMessage changeEvent)
		{
			IChangeEvent contained = Wire.Contained<IChangeEvent>(changeEvent);
			return contained != null && contained.ChangeEventMessage != null ? contained.ChangeEventMessage.version : 0;
		}

		public static string ShortName(string type)
		{
			return type == null ? "(no type)" : type.Substring(type.LastIndexOf('.') + 1);
		}

		// Applies one event, adds the keys of the models it changed and returns what it did.
		public string Apply(SelfDescribingProtobufMessage changeEvent, HashSet<string> changedModels)
		{
			string name = ShortName(changeEvent.type);
			string result;
			UserInfoMessage userInfo = UserInfo;
			IChangeEvent contained = Wire.Contained<IChangeEvent>(changeEvent);
			if (contained != null && contained.ChangeEventMessage != null && contained.ChangeEventMessage.time > Now)
			{
				ClockOffset += contained.ChangeEventMessage.time - Now;
			}
			switch (name)
			{
				case "SoundSettingsChangeEventMessage":
					SoundSettingsMessage sound = Wire.Contained<SoundSettingsChangeEventMessage>(changeEvent).soundSettings ?? new SoundSettingsMessage();
					result = "effects " + OnOff(sound.isEffectsSoundEnabled) + ", music " + OnOff(sound.isMusicSoundEnabled);
					if (userInfo != null)
					{
						userInfo.settings.soundSettings = sound;
						changedModels.Add("UserInfo");
					}
					break;
				case "NotificationSettingsChangeEventMessage":
					NotificationSettingsMessage notifications = Wire.Contained<NotificationSettingsChangeEventMessage>(changeEvent).notificationSettings ?? new NotificationSettingsMessage();
					result = "local notifications " + OnOff(notifications.isAllLocalNotificationEnabled);
					if (userInfo != null)
					{
						userInfo.settings.notificationSettings = notifications;
						changedModels.Add("UserInfo");
					}
					break;
				case "PuzzleHintsChangeEventMessage":
					bool hints = Wire.Contained<PuzzleHintsChangeEventMessage>(changeEvent).hintsEnabled;
					result = "hints " + OnOff(hints);
					AppUserInfo.puzzleUserInfo.isHintsEnabled = hints;
					changedModels.Add("UserInfo");
					break;
				case "StartLevelChangeEventMessage":
					result = StartLevel(Wire.Contained<StartLevelChangeEventMessage>(changeEvent));
					changedModels.Add("UserInfo");
					break;
				case "FinishLevelChangeEventMessage":
					int level = UserInfo.level;
					result = FinishLevel(Wire.Contained<FinishLevelChangeEventMessage>(changeEvent));
					changedModels.Add("UserInfo");
					if (UserInfo.level != level)
					{
						changedModels.Add("Quests");
					}
					break;
				case "InfiniteEnergyChangeEventMessage":
					InfiniteEnergyChangeEventMessage infinite = Wire.Contained<InfiniteEnergyChangeEventMessage>(changeEvent);
					AppUserInfo.puzzleUserInfo.timeForInfiniteEnergy = infinite.timeForInfiniteEnergy;
					AppUserInfo.puzzleUserInfo.infiniteEnergyLastCheckPoint = infinite.infiniteEnergyLastCheckPoint;
					if (infinite.timeForInfiniteEnergy == 0)
					{
						UserInfo.energy = UserInfo.maxEnergy;
					}
					result = "infinite energy " + infinite.timeForInfiniteEnergy + " s from " + infinite.infiniteEnergyLastCheckPoint + ", energy " + UserInfo.energy;
					changedModels.Add("UserInfo");
					break;
				case "AppBuyItemChangeEventMessage":
					AppBuyItemChangeEventMessage buy = Wire.Contained<AppBuyItemChangeEventMessage>(changeEvent);
					result = BuyItem(buy.itemId, buy.quantity);
					changedModels.Add("UserInfo");
					break;
				case "AppUseItemChangeEventMessage":
					AppUseItemChangeEventMessage use = Wire.Contained<AppUseItemChangeEventMessage>(changeEvent);
					result = UseItem(use.itemId, use.quantity);
					changedModels.Add("UserInfo");
					break;
				case "QuestTaskChangeEventMessage":
					QuestTaskChangeEventMessage questTask = Wire.Contained<QuestTaskChangeEventMessage>(changeEvent);
					result = SpendOnQuestTask(questTask, changedModels);
					if (result == null)
					{
						QuestProgress(questTask.questId).SetProgressForTaskIndex(questTask.taskIndex, questTask.value);
						result = "quest " + questTask.questId + " task " + questTask.taskIndex + " at " + questTask.value + ", cash " + UserInfo.cash;
					}
					else
					{
						changedModels.UnionWith(new[] { "QuestProgress", "UserInfo" });
					}
					break;
				case "QuestCompleteChangeEventMessage":
					result = CompleteQuest(Wire.Contained<QuestCompleteChangeEventMessage>(changeEvent).questId);
					changedModels.UnionWith(result.StartsWith("refused") ? new[] { "QuestProgress", "UserInfo" } : new[] { "UserInfo" });
					break;
				case "TutorialProgressUpdatedChangeEventMessage":
					UserTutorialProgressMessage step = Wire.Contained<TutorialProgressUpdatedChangeEventMessage>(changeEvent).progressMessage;
					result = SetTutorialProgress(step.tutorialId, step.stepId, TutorialProgressState.Started);
					break;
				case "TutorialCompletedChangeEventMessage":
					int completed = Wire.Contained<TutorialCompletedChangeEventMessage>(changeEvent).tutorialId;
					result = SetTutorialProgress(completed, TutorialProgress(completed).stepId, TutorialProgressState.Completed);
					break;
				case "TutorialSkippedChangeEventMessage":
					int skipped = Wire.Contained<TutorialSkippedChangeEventMessage>(changeEvent).tutorialId;
					result = SetTutorialProgress(skipped, TutorialProgress(skipped).stepId, TutorialProgressState.Skipped);
					break;
				case "ConnectionErrorChangeEventMessage":
					result = Wire.Contained<ConnectionErrorChangeEventMessage>(changeEvent).identifier;
					ConnectionErrors.Add(result);
					break;
				case "DevicePerformanceStatsChangeEventMessage":
					DevicePerformanceStatsChangeEventMessage stats = Wire.Contained<DevicePerformanceStatsChangeEventMessage>(changeEvent);
					result = "fps " + stats.averageFrameRate + " +-" + stats.frameRateDeviation + " over " + stats.numberOfSamples + " samples, zoom " + stats.zoomLevel;
					PerformanceReports.Add(result);
					break;
				case "PerformanceTrackingChangeEventMessage":
					PerformanceTrackingChangeEventMessage tracking = Wire.Contained<PerformanceTrackingChangeEventMessage>(changeEvent);
					result = "fps " + (tracking.fpsSample != null ? tracking.fpsSample.fpsAvg.ToString() : "-");
					if (tracking.loadTimes != null)
					{
						foreach (var loadTime in tracking.loadTimes)
						{
							result += ", " + loadTime.identifier + " " + loadTime.loadTimeMS + " ms";
						}
					}
					PerformanceReports.Add(result);
					break;
				case "DeclinedFBConnectChangeEventMessage":
					AppUserInfo.numberOfTimesDeclinedFBConnect += 1;
					result = "declined " + AppUserInfo.numberOfTimesDeclinedFBConnect + " times";
					changedModels.Add("UserInfo");
					break;
				case "SendRequestChangeEventMessage":
					result = SendToFriends("asked for lives", Wire.Contained<SendRequestChangeEventMessage>(changeEvent).profileIds, friend => friend.cantSendRequest = true, info => info.askForHelpSend);
					changedModels.UnionWith(new[] { "FacebookFriendsPlayingGame", "FacebookUserInfo" });
					break;
				case "SendGiftChangeEventMessage":
					result = SendToFriends("sent a life to", Wire.Contained<SendGiftChangeEventMessage>(changeEvent).profileIds, friend => friend.cantSendGift = true, info => info.giftSend);
					changedModels.UnionWith(new[] { "FacebookFriendsPlayingGame", "FacebookUserInfo" });
					break;
				case "AcceptRequestChangeEventMessage":
					result = AcceptRequests(Wire.Contained<AcceptRequestChangeEventMessage>(changeEvent).requestIds);
					changedModels.UnionWith(new[] { "News", "FacebookUserInfo" });
					break;
				case "CollectAndResendGiftChangeEventMessage":
					result = CollectGifts(Wire.Contained<CollectAndResendGiftChangeEventMessage>(changeEvent).giftIds);
					changedModels.UnionWith(new[] { "News", "FacebookUserInfo", "UserInfo" });
					break;
				default:
					HashSet<string> recordedModels = new HashSet<string>();
					result = ApplyCellBoard(name, changeEvent, recordedModels) ?? "recorded, not applied";
					if (result.Contains("refused"))
					{
						changedModels.UnionWith(recordedModels);
					}
					break;
			}

			ChangeEventVersion = VersionOf(changeEvent);
			EventLog.Add("v" + ChangeEventVersion + " " + name + ": " + result);
			return result;
		}

		public static readonly string[] FacebookModelKeys = { "UserInfo", "FacebookFriendsPlayingGame", "FacebookUserInfo", "News" };

		private bool _linkedBefore;

		// The models of the Facebook account's friends (data/facebook): their list, the news they sent, their scores; the user's on the first link.
		public Dictionary<string, ProtobufMessage> FacebookModels { get; set; } = new Dictionary<string, ProtobufMessage>();

		// The Facebook account linked to the user (null when none).
		public string Fbuid { get; private set; }

		// As the server's facebookLogin: the account is linked, the friends it keeps for it (data/facebook) are the user's, and the first login ever earns the bonus gems.
		public string FacebookLogin(FacebookLoginMessage login)
		{
			Fbuid = login.fbuid;
			foreach (KeyValuePair<string, ProtobufMessage> model in FacebookModels)
			{
				if (model.Key == "FacebookFriendsPlayingGame" || !_linkedBefore)
				{
					Models[model.Key] = model.Value;
				}
			}
			_linkedBefore = true;

			string bonus = "no bonus";
			UserInfoMessage userInfo = UserInfo;
			if (!userInfo.receivedFbInitialLoginBonus && !userInfo.loggedInToFbAtLeastOnce && Constants.sharedConstants.facebookInitialLoginBonusEnabled)
			{
				userInfo.favorAmount += Constants.facebookInitialLoginBonusFavor;
				userInfo.receivedFbInitialLoginBonus = true;
				bonus = "bonus " + Constants.facebookInitialLoginBonusFavor + " gems";
			}
			userInfo.loggedInToFbAtLeastOnce = true;
			EventLog.Add("facebookLogin " + login.fbuid + ": " + bonus);
			return "linked fbuid " + login.fbuid + ", " + ((FacebookFriendPlayingGameDictionaryMessage)Models["FacebookFriendsPlayingGame"]).data.Count + " friends playing, " + bonus + ", gems " + userInfo.favorAmount;
		}

		// As the server's facebookLogout: the account is unlinked and its friends are no longer the user's.
		public string FacebookLogout()
		{
			string fbuid = Fbuid;
			Fbuid = null;
			Models["FacebookFriendsPlayingGame"] = new FacebookFriendPlayingGameDictionaryMessage();
			EventLog.Add("facebookLogout " + fbuid);
			return "unlinked fbuid " + (fbuid ?? "-");
		}

		public NewsMessage News
		{
			get { return (NewsMessage)Models["News"]; }
		}

		public FacebookUserInfoMessage FacebookUserInfo
		{
			get
			{
				ProtobufMessage model;
				if (!Models.TryGetValue("FacebookUserInfo", out model))
				{
					model = Models["FacebookUserInfo"] = new FacebookUserInfoMessage();
				}
				return (FacebookUserInfoMessage)model;
			}
		}

		public Dictionary<string, FacebookFriendPlayingGameMessage> Friends
		{
			get
			{
				ProtobufMessage model;
				Models.TryGetValue("FacebookFriendsPlayingGame", out model);
				return model != null ? ((FacebookFriendPlayingGameDictionaryMessage)model).data : new Dictionary<string, FacebookFriendPlayingGameMessage>();
			}
		}

		// What the social methods answer: the friends playing, the news, or the friends' best scores by level.
		public string Describe(string key)
		{
			ProtobufMessage model;
			Models.TryGetValue(key, out model);
			LevelsLeaderboardMessage leaderboard = model as LevelsLeaderboardMessage;
			if (leaderboard != null)
			{
				return "leaderboard of " + (leaderboard.progress != null ? leaderboard.progress.data.Count : 0) + " levels";
			}
			NewsMessage news = model as NewsMessage;
			if (news != null)
			{
				return "news: " + (news.receivedRequests ?? new List<ReceivedRequestMessage>()).Count + " requests, " + (news.receivedGifts ?? new List<GiftMessage>()).Count + " gifts";
			}
			return Friends.Count + " friends playing: " + string.Join(", ", Friends.Values.Select(f => f.fbName));
		}

		// As FBGiftingModel's send change events: the friends asked (or given a life) can't be again, and the user's daily count grows.
		private string SendToFriends(string what, List<string> profileIds, Action<FacebookFriendPlayingGameMessage> mark, Func<FacebookUserInfoMessage, AppRequestInfoMessage> counter)
		{
			List<string> names = new List<string>();
			foreach (string profileId in profileIds ?? new List<string>())
			{
				FacebookFriendPlayingGameMessage friend = Friends.Values.FirstOrDefault(f => f.profileId == profileId);
				if (friend != null)
				{
					mark(friend);
					names.Add(friend.fbName);
				}
			}
			AppRequestInfoMessage info = Counted(counter(FacebookUserInfo), names.Count);
			return what + " " + string.Join(", ", names) + " (" + info.history.numOfRequests + " today)";
		}

		// As FBGiftingModel.AcceptRequests: each request leaves the inbox and a life goes back to its sender.
		private string AcceptRequests(List<string> requestIds)
		{
			List<ReceivedRequestMessage> accepted = (News.receivedRequests ?? new List<ReceivedRequestMessage>()).Where(r => requestIds != null && requestIds.Contains(r.requestId)).ToList();
			News.receivedRequests.RemoveAll(accepted.Contains);
			Counted(FacebookUserInfo.askForHelpAccept, accepted.Count);
			Counted(FacebookUserInfo.giftSend, accepted.Count);
			return "accepted " + string.Join(", ", accepted.Select(r => r.requestId + " of " + r.senderName)) + ", a life sent back to each";
		}

		// As FBGiftingModel.AcceptAndResendGifts with AppFacebookHelper.ReceivedGift: each gift leaves the inbox, its lives are added (up to the maximum) and one is sent back.
		private string CollectGifts(List<string> giftIds)
		{
			List<GiftMessage> collected = (News.receivedGifts ?? new List<GiftMessage>()).Where(g => giftIds != null && giftIds.Contains(g.giftId)).ToList();
			News.receivedGifts.RemoveAll(collected.Contains);
			foreach (GiftMessage gift in collected.Where(g => g.itemId == Constants.giftItemId))
			{
				AddToEnergy(gift.itemQuantity);
			}
			Counted(FacebookUserInfo.giftAccept, collected.Count);
			Counted(FacebookUserInfo.giftSend, collected.Count);
			return "collected " + string.Join(", ", collected.Select(g => g.giftId + " of " + g.senderFBName)) + ", energy " + UserInfo.energy;
		}

		private static AppRequestInfoMessage Counted(AppRequestInfoMessage info, int count)
		{
			info.history.numOfRequests += count;
			info.history.latestTimestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			return info;
		}

		// As the client's AppGameController.UpdateUserAtGameStart: the level's energy cost is paid (after the energy recovered since the checkpoint).
		private string StartLevel(StartLevelChangeEventMessage start)
		{
			AppLevelDataMessage level = Level(start.levelNumber);
			AddToEnergy(-(level != null ? level.levelData.energyCost : 0));
			return "level " + start.levelNumber + ", energy " + UserInfo.energy;
		}

		// As the client's FinishLevel.DoFinishLevelActions: best score and stars kept, the children of levels with stars unlocked; a win refunds the energy cost (and so does a level left with no move, stars -1, or left early with infinite energy on, as PauseViewController.AttemptToExit), raises the user's level to the furthest unlocked level and adds the new stars to the experience.
		private string FinishLevel(FinishLevelChangeEventMessage finish)
		{
			int levelId = finish.levelNumber;
			LevelProgressMessage progress = ProgressForLevel(levelId);
			int previousStars = progress != null ? progress.stars : 0;
			UpdateProgress(levelId, finish.score, finish.stars);
			foreach (AppLevelDataMessage level in Levels.Values.Cast<AppLevelDataMessage>().Where(l => ProgressForLevel(l.levelData.levelId)?.stars > 0 && l.levelData.childIds != null))
			{
				foreach (int childId in level.levelData.childIds.Where(id => ProgressForLevel(id) == null))
				{
					UpdateProgress(childId, 0, 0);
				}
			}

			Attempts[levelId] = finish.attempts;
			PuzzleUserInfoMessage puzzleUserInfo = AppUserInfo.puzzleUserInfo;
			if (finish.stars > 0 || finish.stars == -1 || finish.leftGameEarly && puzzleUserInfo.timeForInfiniteEnergy + puzzleUserInfo.infiniteEnergyLastCheckPoint > Now)
			{
				AppLevelDataMessage level = Level(levelId);
				AddToEnergy(level != null ? level.levelData.energyCost : 0);
			}
			if (finish.stars > 0)
			{
				UserInfo.level = Math.Max(UserInfo.level, Levels.Keys.Where(id => ProgressForLevel(id) != null).DefaultIfEmpty(1).Max());
				UserInfo.experience += Math.Max(finish.stars - previousStars, 0);
			}

			progress = ProgressForLevel(levelId);
			return "level " + levelId + ", score " + finish.score + ", stars " + finish.stars + (progress != null ? " (best " + progress.highScore + ", " + progress.stars + " stars)" : "")
				+ ", attempts " + finish.attempts + ", user level " + UserInfo.level + ", energy " + UserInfo.energy;
		}

		// The quests the user is on and has done (the Quests the server sends again when the user's level changes, so that the quests of the new level start).
		public QuestProgressMessage QuestProgress(int questId)
		{
			SharedQuestProgressMapMessage quests = (SharedQuestProgressMapMessage)Models["QuestProgress"];
			QuestProgressMessage progress;
			if (!quests.data.TryGetValue(questId, out progress))
			{
				progress = new QuestProgressMessage();
				progress.startTime = Now;
				quests.data[questId] = progress;
			}
			return progress;
		}

		// As the client's SpendCashQuestAction and EventQuestTask: a SpendCoinsOnQuest task moved on by the coins spent over its target (exact) costs those coins. Null when paid or free, else the refusal.
		private string SpendOnQuestTask(QuestTaskChangeEventMessage questTask, HashSet<string> changedModels)
		{
			QuestMessage quest;
			((QuestDictionaryMessage)SystemModels["Quests"]).data.TryGetValue(questTask.questId, out quest);
			QuestTaskMessage task = quest != null && quest.tasks != null && questTask.taskIndex >= 0 && questTask.taskIndex < quest.tasks.Length ? quest.tasks[questTask.taskIndex] : null;
			if (task == null || task.eventName != "SpendCoinsOnQuest")
			{
				return null;
			}

			List<double> progress = QuestProgress(questTask.questId).taskProgress;
			double before = progress != null && questTask.taskIndex < progress.Count ? progress[questTask.taskIndex] : 0;
			QuestCriterionMessage target = task.criteria != null ? task.criteria.FirstOrDefault(c => c.exact > 0) : null;
			return SpendCurrency((int)Math.Round((questTask.value - before) * (target != null ? target.exact : 1)), false, changedModels);
		}

		// As the client's QuestManager.StartAvailableQuests with Quest.CanStart, before the quest progress is sent: each quest the user can start that has no start time gets one (the game keeps a start only in its QuestProgressDictionary and sends no event for it).
		public string StartAvailableQuests()
		{
			SharedQuestProgressMapMessage progresses = (SharedQuestProgressMapMessage)Models["QuestProgress"];
			Dictionary<int, QuestMessage> quests = ((QuestDictionaryMessage)SystemModels["Quests"]).data;
			Func<int, bool> done = id => quests.ContainsKey(id) && progresses.data.GetValueOrDefault(id)?.isComplete == true;
			List<QuestMessage> active = new List<QuestMessage>();
			List<int> started = new List<int>();
			foreach (QuestMessage quest in quests.Values)
			{
				QuestProgressMessage progress = progresses.data.GetValueOrDefault(quest.questId);
				bool isStarted = progress != null && progress.startTime > 0;
				bool expired = progress != null && progress.isExpired
					|| (quest.expirationTime > 0 ? quest.expirationTime <= Now : quest.timeLimit > 0 && progress != null && progress.startTime + quest.timeLimit <= Now);
				bool parentsDone = quest.parentIds?.Length > 0 ? quest.parentIds.All(done) : quest.orParentIds?.Length > 0 ? quest.orParentIds.Any(done) : true;
				if (progress?.isComplete == true || expired || !parentsDone || UserInfo.level < quest.minLevel || quest.maxLevel > 0 && !isStarted && UserInfo.level > quest.maxLevel
					|| quest.minRating > 0 && AppUserInfo.levelProgress.data.Values.OfType<ILevelProgressMessage>().Sum(p => Math.Max(p.LevelProgress?.stars ?? 0, 0)) < quest.minRating
					|| Now < quest.releaseTime || quest.mutuallyExclusiveGroupId > 0 && active.Any(a => a.questId != quest.questId && a.mutuallyExclusiveGroupId == quest.mutuallyExclusiveGroupId))
				{
					continue;
				}

				active.Add(quest);
				if (!isStarted)
				{
					QuestProgress(quest.questId).startTime = Now;
					started.Add(quest.questId);
				}
			}
			return started.Count > 0 ? "quests started at " + Now + ": " + string.Join(", ", started) : null;
		}

		// As the client's Quest.OnQuestCompleted: the quest done and its rewards given (gems, energy over the maximum), refused while one of its tasks is not done (as EventQuestTask.IsComplete: progress 1, or skipped).
		private string CompleteQuest(int questId)
		{
			QuestProgressMessage progress = QuestProgress(questId);
			QuestMessage quest;
			((QuestDictionaryMessage)SystemModels["Quests"]).data.TryGetValue(questId, out quest);
			int undone = Enumerable.Range(0, quest?.tasks?.Length ?? 0).Where(i => (progress.taskProgress?.ElementAtOrDefault(i) ?? 0) < 1 && progress.skippedTaskIds?.Contains(i) != true).DefaultIfEmpty(-1).First();
			if (undone >= 0)
			{
				return "refused: quest " + questId + " task " + undone + " is not done";
			}

			progress.isComplete = true;
			if (quest == null)
			{
				return "quest " + questId + " unknown";
			}

			UserInfo.favorAmount += quest.rewardFavorPoints;
			if (quest.rewardEnergy > 0)
			{
				AddToEnergy(0);
				UserInfo.energy += quest.rewardEnergy;
			}
			return "quest " + questId + " \"" + quest.title + "\" done, gems " + UserInfo.favorAmount + ", energy " + UserInfo.energy;
		}

		public UserTutorialProgressMessage TutorialProgress(int tutorialId)
		{
			UserTutorialProgressMessage progress;
			((UserTutorialProgressDictionaryMessage)Models["TutorialProgress"]).data.TryGetValue(tutorialId, out progress);
			return progress ?? new UserTutorialProgressMessage { tutorialId = tutorialId };
		}

		private string SetTutorialProgress(int tutorialId, int stepId, TutorialProgressState state)
		{
			UserTutorialProgressMessage progress = TutorialProgress(tutorialId);
			progress.stepId = stepId;
			progress.State = state;
			((UserTutorialProgressDictionaryMessage)Models["TutorialProgress"]).data[tutorialId] = progress;
			return "tutorial " + tutorialId + " step " + stepId + " " + state;
		}

		// The debug panel's unlockAllLevels: every level gets progress (so it is unlocked) and the user's level is the last one.
		public string UnlockAllLevels()
		{
			foreach (int levelId in Levels.Keys)
			{
				UpdateProgress(levelId, 0, 0);
			}
			UserInfo.level = Math.Max(UserInfo.level, Levels.Keys.Max());
			return "unlocked " + Levels.Count + " levels, user level " + UserInfo.level;
		}

		// As the client's ItemManager.BuyItem and its callers, refused when the user's gems do not cover it: the gems paid; a boost goes to the inventory (by bonus type), an energy refill to the energy.
		private string BuyItem(int itemId, int quantity)
		{
			AppItemMessage item = Item(itemId);
			if (item == null)
			{
				return "item " + itemId + " unknown";
			}
			if (UserInfo.favorAmount < item.favorCost * quantity)
			{
				return "refused: " + quantity + " " + item.baseItem.name + " cost " + item.favorCost * quantity + " gems, the user has " + UserInfo.favorAmount;
			}

			UserInfo.favorAmount -= item.favorCost * quantity;
			if (item.bonusType != BonusType.BonusTypeNone)
			{
				AddToInventory(item.bonusType, quantity);
			}
			else if (itemId == Constants.energyRefillItemId)
			{
				AddToEnergy((int)item.bonusAmount * quantity);
			}
			return quantity + " " + item.baseItem.name + " for " + item.favorCost * quantity + " gems, gems " + UserInfo.favorAmount + ", energy " + UserInfo.energy;
		}

		// The store purchase the client sends for verification (GooglePlayTransactionMessage): a gem pack of the store product list, bought in an order not credited before, adds the pack's gems. Null when verified, else why not.
		public string VerifyPurchase(string productId, string purchaseJson, string signature, HashSet<string> changedModels)
		{
			StoreProductMessage product = null;
			ProtobufMessage products;
			if (SystemModels.TryGetValue("StoreProducts", out products))
			{
				product = ((StoreProductListMessage)products).products.FirstOrDefault(p => p.productId == productId);
			}
			if (product == null)
			{
				return "Unknown product " + productId;
			}

			string orderId = null;
			string purchasedId = null;
			try
			{
				using (JsonDocument purchase = JsonDocument.Parse(purchaseJson ?? ""))
				{
					JsonElement value;
					orderId = purchase.RootElement.TryGetProperty("orderId", out value) ? value.GetString() : null;
					purchasedId = purchase.RootElement.TryGetProperty("productId", out value) ? value.GetString() : null;
				}
			}
			catch (JsonException)
			{
			}
			if (string.IsNullOrEmpty(orderId) || purchasedId != productId)
			{
				return "The purchase data does not match " + productId;
			}
			if (!CreditedOrders.Add(orderId))
			{
				return "Order " + orderId + " was already credited";
			}

			UserInfo.favorAmount += product.amount;
			changedModels.Add("UserInfo");
			return null;
		}

		// As the client's BoostController.RemoveSingleBoost: a paid boost used leaves the inventory; refused when the inventory holds none.
		private string UseItem(int itemId, int quantity)
		{
			AppItemMessage item = Item(itemId);
			if (item == null)
			{
				return "item " + itemId + " unknown";
			}
			if (AppUserInfo.puzzleUserInfo.inventory.data.GetValueOrDefault((int)item.bonusType) < quantity)
			{
				return "refused: the inventory holds no " + item.baseItem.name;
			}

			AddToInventory(item.bonusType, -quantity);
			return quantity + " " + item.baseItem.name + ", " + AppUserInfo.puzzleUserInfo.inventory.data.GetValueOrDefault((int)item.bonusType) + " left";
		}

		private void AddToInventory(BonusType bonusType, int quantity)
		{
			Dictionary<int, int> inventory = AppUserInfo.puzzleUserInfo.inventory.data;
			int left = inventory.GetValueOrDefault((int)bonusType) + quantity;
			if (left > 0)
			{
				inventory[(int)bonusType] = left;
			}
			else
			{
				inventory.Remove((int)bonusType);
			}
		}

		private AppItemMessage Item(int itemId)
		{
			object item = null;
			ProtobufMessage items;
			if (SystemModels.TryGetValue("Items", out items))
			{
				((ItemDictionaryMessage)items).data.TryGetValue(itemId, out item);
			}
			return item as AppItemMessage;
		}

		private AppLevelDataMessage Level(int levelId)
		{
			object level;
			Levels.TryGetValue(levelId, out level);
			return level as AppLevelDataMessage;
		}

		private void UpdateProgress(int levelId, int score, int stars)
		{
			LevelProgressMessage progress = ProgressForLevel(levelId);
			if (progress == null)
			{
				if (stars < 0)
				{
					return;
				}
				AppLevelProgressMessage levelProgress = new AppLevelProgressMessage();
				AppUserInfo.levelProgress.data[levelId] = levelProgress;
				progress = levelProgress.levelProgress;
			}

			progress.highScore = Math.Max(progress.highScore, score);
			progress.stars = Math.Max(progress.stars, stars);
		}

		// As the client's EnergyManager.AddToEnergy: first the energy recovered since the checkpoint, then the change, a gain up to the maximum.
		private void AddToEnergy(int change)
		{
			UserInfoMessage userInfo = UserInfo;
			TimeUtils.Checkpoint checkpoint = new TimeUtils.Checkpoint { checkpointTime = userInfo.energyLastCheckpoint, value = userInfo.energy };
			checkpoint = TimeUtils.CalculateNewCheckpoint(checkpoint, Constants.energyRecoveryTime, Constants.energyIncrement, userInfo.maxEnergy, (int)Now);
			userInfo.energyLastCheckpoint = checkpoint.checkpointTime;
			if (userInfo.energy < userInfo.maxEnergy)
			{
				userInfo.energy = Math.Min(checkpoint.value, userInfo.maxEnergy);
			}

			int energy = userInfo.energy + change;
			if (change > 0)
			{
				energy = userInfo.energy < userInfo.maxEnergy ? Math.Min(userInfo.maxEnergy, energy) : userInfo.energy;
			}
			userInfo.energy = Math.Max(energy, 0);
		}

		private static string OnOff(bool on)
		{
			return on ? "on" : "off";
		}
	}
}

/*
 * Defines protobuf types for a levels leaderboard: a friend map from string keys to furthest
 * levels, and a level map from level numbers to score tables. It also defines a model that serves
 * these through game context Data. The model subscribes to the game context and friend-update
 * events in Awake and removes the same four handlers in OnDestroy. Each friend-update outcome,
 * whether success or failure, sends a new leaderboard request. A level-to-friends index is built
 * lazily from Data. It is discarded whenever a context update includes the "Leaderboard" key, so
 * the next read rebuilds it from fresh data.
 */
using System;
using System.Collections.Generic;
using Belsavel.Core;
using Facebook.Unity;
using Belsavel.Core.Protobuf;
using ProtoBuf;
using Belsavel.Core.API;
using Belsavel.Core.GameContext;

namespace Belsavel.Levels
{
	[ProtoContractTemplate(true)]
	public class LevelsLeaderboardFriendMapMessage : ProtobufDictionary<string, object>
	{
		public LevelsLeaderboardFriendMapMessage()
		{
		}
	}

	[ProtoContract]
	public class LevelsLeaderboardFriendMessage : ProtobufMessage, ILevelsLeaderboardFriendMessage
	{
		[ProtoMember(1)]
		public int furthestLevel = 0;

		public LevelsLeaderboardFriendMessage()
		{
		}

		public LevelsLeaderboardFriendMessage FriendMessage
		{
			get
			{
				return this;
			}
		}
	}

	[ProtoContractTemplate(true)]
	public class LevelsLeaderboardLevelMapMessage : ProtobufDictionary<Int32, Object>
	{
		public LevelsLeaderboardLevelMapMessage()
		{
		}
	}

	[ProtoContract]
	public class LevelsLeaderboardLevelMessage : ProtobufMessage, ILevelsLeaderboardLevelMessage
	{
		[ProtoMember(1)]
		public StringToIntDictionaryMessage scores;

		public LevelsLeaderboardLevelMessage()
		{
		}

		public LevelsLeaderboardLevelMessage LevelMessage
		{
			get
			{
				return this;
			}
		}
	}

	[ProtoContract]
	public class LevelsLeaderboardMessage : ProtobufMessage, ILevelsLeaderboardMessage
	{
		[ProtoMember(1)]
		public int creationTime = 0;

		[ProtoMember(2)]
		public LevelsLeaderboardFriendMapMessage friends = null;

		[ProtoMember(3)]
		public LevelsLeaderboardLevelMapMessage progress = null;
		
		public LevelsLeaderboardMessage()
		{
		}

		public LevelsLeaderboardMessage LeaderboardMessage
		{
			get
			{
				return this;
			}
		}
	}

	public class LevelsLeaderboard : Belsavel.Core.GameContextModel<ILevelsLeaderboardMessage, LevelsLeaderboard>
	{
		/// <summary>
		/// Cache that maps each furthest level to the friend-map keys at that level. Null means it
		/// has not been built yet.
		/// </summary>
		Dictionary<Int32, List<String>> _friendFurthestLevelProgress;
		
		private Dictionary<Int32, List<String>> _FriendFurthestLevelProgress
		{
			set
			{
				_friendFurthestLevelProgress = value;
			}
			get
			{
				// Builds the index only when there is no cache and Data is present. With no Data
				// it returns null and nothing is cached. Once built, the index is returned
				// unchanged until the field is reset to null.
				if (_friendFurthestLevelProgress == null && Data != null)
				{
					_friendFurthestLevelProgress = new Dictionary<Int32, List<String>>();
					LevelsLeaderboardFriendMapMessage levelLeaderboard = Data.LeaderboardMessage.friends;
					if (levelLeaderboard != null)
					{
						foreach (var friendKvp in levelLeaderboard.data)
						{
							// Values that are not friend messages are skipped, so they appear at
							// no level.
							var friend = friendKvp.Value as ILevelsLeaderboardFriendMessage;
							if (friend == null)
							{
								continue;
							}
							
							// Groups keys by furthest level, creating a list the first time a
							// level is seen. For example, friends {"a":3, "b":3, "c":5} give
							// {3:["a","b"], 5:["c"]}.
							var friendsAtLevel = _friendFurthestLevelProgress.GetValueOrDefault(friend.FriendMessage.furthestLevel);
							if (friendsAtLevel == null)
							{
								friendsAtLevel = new List<string>();
								_friendFurthestLevelProgress.Add(friend.FriendMessage.furthestLevel, friendsAtLevel);
							}

							friendsAtLevel.Add(friendKvp.Key);
						}
					}
				}
				return _friendFurthestLevelProgress;
			}
		}


		/// <summary>
		/// Removes exactly the handlers that Awake adds. Any handler added there must also be
		/// removed here.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();
			GameContextController.OnGameContextUpdated -= HandleOnGameContextUpdated;
			FBFriendUpdater.OnFBGetFriendsFailed -= OnFBGetFriendsFailed;
			FBFriendUpdater.OnServerFBFriendsUpdatedSuccess -= OnFBFriendsUpdatedSuccess;
			FBFriendUpdater.OnServerFBFriendsUpdatedFailed -= OnServerFBFriendsUpdatedFailed;
		}

		private void Awake()
		{
			GameContextController.OnGameContextUpdated += HandleOnGameContextUpdated;
			FBFriendUpdater.OnFBGetFriendsFailed += OnFBGetFriendsFailed;
			FBFriendUpdater.OnServerFBFriendsUpdatedSuccess += OnFBFriendsUpdatedSuccess;
			FBFriendUpdater.OnServerFBFriendsUpdatedFailed += OnServerFBFriendsUpdatedFailed;
		}

		/// <summary>
		/// Clearing the cache forces the friend index to be rebuilt from the new Data on its next
		/// read.
		/// </summary>
		void HandleOnGameContextUpdated(Dictionary<string, object> updatedKeys)
		{
			if (updatedKeys.ContainsKey("Leaderboard"))
			{
				_friendFurthestLevelProgress = null;
			}
		}

		void OnFBGetFriendsFailed (string message)
		{
			GetLeaderboard ();
		}

		void OnServerFBFriendsUpdatedFailed (ErrorMessage message)
		{
			GetLeaderboard ();
		}

		void OnFBFriendsUpdatedSuccess ()
		{
			GetLeaderboard();
		}
		
		/// <summary>
		/// Sends the current access token string, or null when there is no current token.
		/// </summary>
		private void GetLeaderboard()
		{
			GetLeaderboardMessage getLeaderboardMessage = new GetLeaderboardMessage (AccessToken.CurrentAccessToken != null ? AccessToken.CurrentAccessToken.TokenString : null);
			Singleton<StormAPI>.Instance.PerformRequest(getLeaderboardMessage, null);
		}

		/// <summary>
		/// Returns null when Data, the progress map or its data is missing. An entry for the level
		/// that is not a level message also gives null through the as cast.
		/// </summary>
		public ILevelsLeaderboardLevelMessage LeaderboardForLevel(int level)
		{
			if (this.Data == null)
			{
				return null;
			}

			LevelsLeaderboardLevelMapMessage levelLeaderboard = this.Data.LeaderboardMessage.progress;
			if (levelLeaderboard == null || levelLeaderboard.data == null)
			{
				return null;
			}
			
			return levelLeaderboard.data.GetValueOrDefault(level) as ILevelsLeaderboardLevelMessage;
		}

		/// <summary>
		/// Returns null when there is no data or when no friend has that level as their furthest.
		/// </summary>
		public List<String> FbuidsForFurthestLevel(int level) {
			Dictionary<Int32, List<String>> furthestLevelProgress = this._FriendFurthestLevelProgress;

			// Level progress is empty
			if (furthestLevelProgress == null) 
			{
				return null;
			}
			
			return this._FriendFurthestLevelProgress.GetValueOrDefault (level);
		}
	}
}

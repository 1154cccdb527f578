/*
 * Builds the leaderboard rows for one level and serves them to a collection view. The caller sets
 * levelId, myScore and fakeScores, then calls Initialize before the view asks for elements.
 * Initialize merges the level's scores with the player's own score and the fake entries. It sorts
 * them from high to low and drops rows that have no positive score or no known name. The provider
 * methods then give out the row count, prefab names, the layout's fixed cell size and a configured
 * item controller for each row.
 */
using System;
using System.Collections.Generic;
using Belsavel.UI;
using System.Linq;
using Belsavel.Core;
using Facebook.Unity;
using UnityEngine;
using Belsavel.Core.GameContext;

namespace Belsavel.Levels
{
	public class LevelsLeaderboardController: ICollectionElementDataProvider<KeyValuePair<String, int>>, ICollectionElementCallbackSubscriber, ICollectionViewDataProvider
	{
		/// <summary>
		/// Extra entry added beside the real scores. Its name and picture replace the friend lookup
		/// and the profile image.
		/// </summary>
		public class FakeScore {
			public String name;
			public int score;
			public String picture;
		}

		List<KeyValuePair<String, int>> _itemList = new List<KeyValuePair<String, int>>();
		/// <summary>
		/// Display names for each row key, filled in by Initialize and read when a row is set up.
		/// </summary>
		Dictionary<String, String> _friendNames = new Dictionary<String, String>();
		
		LevelsLeaderboardView _view;

		public int giftItemId;
		public string giftMessage;
		public string giftDialogTitle;
		public Dictionary<String, FakeScore> fakeScores = new Dictionary<string, FakeScore>(); 
		public int myScore;
		public int levelId;

		public Action fbConnectAction = null;
		public Action fbInviteAction = null;

		public int fbReward;
		public bool showFBRewardView;

		public LevelsLeaderboardController(LevelsLeaderboardView view)
		{
			_view = view;
		}
		
		/// <summary>
		/// Key used for the player's own row. If the level scores or fakeScores already contain
		/// this key, the Add calls in Initialize throw ArgumentException.
		/// </summary>
		static String _MY_NAME = "Me";

		/// <summary>
		/// Copies the model's score table into a new dictionary, so adding the player's row and
		/// fake rows does not change the leaderboard data.
		/// </summary>
		public void Initialize()
		{
			ILevelsLeaderboardLevelMessage levelLeaderboard = Singleton<LevelsLeaderboard>.Instance.LeaderboardForLevel(levelId);
			Dictionary<String, int> scores = null;

			if (levelLeaderboard == null || levelLeaderboard.LevelMessage.scores == null || levelLeaderboard.LevelMessage.scores.data == null)
			{
				scores = new Dictionary<string, int>();
			}
			else
			{
				scores = new Dictionary<string, int>(levelLeaderboard.LevelMessage.scores.data);
			}

			scores.Add(_MY_NAME, myScore);

			foreach (var kvp in fakeScores) {
				var fakeScore = kvp.Value;
				scores.Add(kvp.Key, fakeScore.score);
			}
			
			var friends = Singleton<FacebookFriendsPlayingGame>.Instance.FriendsPlayingGame != null ?
				Singleton<FacebookFriendsPlayingGame>.Instance.FriendsPlayingGame.data :
					new Dictionary<String, FacebookFriendPlayingGameMessage>();

			_itemList = scores.ToList();
			// Sort leaderboard data by score
			_itemList.Sort(delegate(KeyValuePair<String, int> firstPair, KeyValuePair<String, int> secondPair) {
				if (firstPair.Value < secondPair.Value) return 1;
				else if(firstPair.Value > secondPair.Value) return -1;
				else return 0;
			});

			// Parse through and remove all items with score 0 and friends with no name.
			for (int i = _itemList.Count - 1; i >= 0; i-- ) {
				var keyValuePair = _itemList[i];

				// Data with scores of zero obviously wouldn't be on the leaderboard
				if (keyValuePair.Value <= 0) {
					_itemList.RemoveAt(i);
					continue;
				}

				// If the key is me then we aren't going to do anything
				if (keyValuePair.Key.Equals(_MY_NAME)) {
					continue;
				}

				if (fakeScores.ContainsKey(keyValuePair.Key)) {
					var fakeScore = fakeScores[keyValuePair.Key];
					_friendNames.Add(keyValuePair.Key, fakeScore.name);
				}
				// Fake score doesn't contain it so try to find a facebook friend
				else {
					var friend = friends.GetValueOrDefault(keyValuePair.Key);
					// A friend key with no Facebook friend record, or with an empty name, is
					// removed.
					if (friend == null || String.IsNullOrEmpty(friend.fbName)) {
						_itemList.RemoveAt(i);
						continue;
					}

					// Update or add a new entry
					_friendNames.Update(keyValuePair.Key, friend.fbName);
				}
			}
		}
		
		public int GetElementsCount()
		{
			return _itemList.Count;
		}
		
		/// <summary>
		/// An index past the end returns the default pair, which keeps the name
		/// "LeaderboardFriend". Otherwise the prefab name depends on both orientation and whether
		/// the row is the player's own.
		/// </summary>
		public String GetElementName(int index)
		{
			String name = "LeaderboardFriend";
			var data = GetElementData(index);
			
			if (!data.Equals(default(KeyValuePair<String, int>))) {
				var isMe = data.Key.Equals(_MY_NAME);
				name = DeviceUtils.IsGameLandscapeOrientation() ? (isMe ? "LeaderboardMeLandscape" : "LeaderboardFriendLandscape") :
					(isMe ? "LeaderboardMe" : "LeaderboardFriend");
			}
			
			return name;
		}
		
		public String GetStandinName(int index)
		{
			return "----------";
		}
		
		/// <summary>
		/// Every row has the same size, taken from the view layout's cellSize, for both the normal
		/// and the minimum size.
		/// </summary>
		public UI.Size GetElementSize(int index)
		{
			return new UI.Size(_view.Layout.cellSize.x, _view.Layout.cellSize.y);
		}
		
		public UI.Size GetElementMinSize(int index)
		{
			return new UI.Size(_view.Layout.cellSize.x, _view.Layout.cellSize.y);
		}
		
		public int GetElementFlexibleWidth(int index)
		{
			return 0;
		}
		
		public int GetElementFlexibleHeight(int index)
		{
			return 0;
		}
		
		/// <summary>
		/// The player's row uses the current token's UserId, or null when logged out. Fake entries
		/// clear fbuid and use their picture instead. The place shown is index + 1, so the top row
		/// is 1.
		/// </summary>
		public void OnSetupElement(ICollectionViewElement element)
		{
			var itemView = element as LevelsLeaderboardItemView;
			if (itemView == null) 
			{
				return;
			}
			
			int index = itemView.Index;
			var data = GetElementData(index);
			
			String fbuid = null;
			String name = null;
			
			if (data.Key.Equals(_MY_NAME)) {
				fbuid = AccessToken.CurrentAccessToken == null ? null : AccessToken.CurrentAccessToken.UserId;
				name = data.Key;
			}
			else {
				fbuid = data.Key;
				name = _friendNames.GetValueOrDefault(data.Key);
			}

			String imageName = null;

			if (fakeScores.ContainsKey(data.Key)) {
				fbuid = null;
				imageName = fakeScores[data.Key].picture;
			}

			var itemController = new LevelsLeaderboardItemController();
			itemController.name = name;
			itemController.score = data.Value;
			itemController.place = index+1;
			itemController.fbuid = fbuid;
			itemController.imageName = imageName;
			itemController.giftItemId = giftItemId;
			itemController.giftMessage = giftMessage;
			itemController.giftDialogTitle = giftDialogTitle;

			itemView.Configure(itemController);
		}
		
		public void OnCleanupElement(ICollectionViewElement element)
		{   
			
		}
		
		/// <summary>
		/// Only the upper bound is checked. A negative index reaches the List indexer, which throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public KeyValuePair<String, int> GetElementData(int index)
		{   
			if(index >= _itemList.Count)
			{
				return default(KeyValuePair<String, int>);
			}
			
			return _itemList[index];
		}

		/// <summary>
		/// Does nothing unless a connect action has been assigned.
		/// </summary>
		public void ConnectToFacebook()
		{
			if (fbConnectAction != null) {
				fbConnectAction();
			}
		}

		/// <summary>
		/// Does nothing unless an invite action has been assigned.
		/// </summary>
		public void InviteFacebookFriends() {
			if (fbInviteAction != null) {
				fbInviteAction();
			}
		}
	}
}

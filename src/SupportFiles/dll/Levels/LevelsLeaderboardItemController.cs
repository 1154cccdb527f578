/*
 * Data for a single leaderboard row, and a check on whether a gift can be sent to it.
 */
using System;
using Belsavel.Core.GameContext;
using UnityEngine;

namespace Belsavel.Levels
{
	public class LevelsLeaderboardItemController
	{
		public int place;
		public string name;
		public int score;
		public string fbuid;
		public string imageName;

		public int giftItemId;
		public string giftMessage;
		public string giftDialogTitle;

		/// <summary>
		/// Blocks gifting when fbuid is empty or no playing friend is found for it. Otherwise it
		/// returns that friend's own cantSendGift value.
		/// </summary>
		public bool CantSendGift()
		{
			if (String.IsNullOrEmpty(fbuid)) {
				return true;
			}

			if (Singleton<FacebookFriendsPlayingGame>.Instance != null && Singleton<FacebookFriendsPlayingGame>.IsInstantiated()) {
				var playingFriend = Singleton<FacebookFriendsPlayingGame>.Instance.FriendForFbuid(fbuid);
				if (playingFriend != null) {
					return playingFriend.cantSendGift;
				}
			}

			return true;
		}
	}
}

/*
 * Game context model over a string-keyed dictionary of friends who play the game. It filters
 * friends by their cantSendRequest and cantSendGift flags, with an optional cap, and looks friends
 * up by fbuid or profile id. It also records Time.time whenever a game context update carries the
 * "FacebookFriendsPlayingGame" key. It subscribes to GameContextController.OnGameContextUpdated in
 * Awake and unsubscribes in OnDestroy, before the base cleanup.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Belsavel.Social;

namespace Belsavel.Core.GameContext
{
    public class FacebookFriendsPlayingGame : GameContextModel<FacebookFriendPlayingGameDictionaryMessage, FacebookFriendsPlayingGame>
    {
        /// <summary>
        /// Stays 0 until the first update that carries this model's key.
        /// </summary>
        public float lastUpdatedTime = 0;

        public FacebookFriendPlayingGameDictionaryMessage FriendsPlayingGame
        {
            get { return Data; }
        }

        /// <summary>
        /// A maxCount of 0 or less means no cap; GiftableFriends treats it the same way.
        /// </summary>
        public List<IFBUserProfile> RequestableFriends(int maxCount = 0)
        {
            return Friends(friend => !friend.cantSendRequest, maxCount);
        }

        public List<IFBUserProfile> GiftableFriends(int maxCount = 0)
        {
            return Friends(friend => !friend.cantSendGift, maxCount);
        }

        /// <summary>
        /// Always returns a new list, empty when no data has arrived. Friends are taken in the
        /// dictionary's enumeration order, and the loop stops once maxCount is reached: with
        /// maxCount 2 and three allowed friends, only the first two come back.
        /// </summary>
        private List<IFBUserProfile> Friends(Predicate<FacebookFriendPlayingGameMessage> allowed, int maxCount)
        {
            List<IFBUserProfile> friends = new List<IFBUserProfile>();
            if (Data == null)
            {
                return friends;
            }

            foreach (FacebookFriendPlayingGameMessage friend in Data.data.Values)
            {
                if (maxCount > 0 && friends.Count >= maxCount)
                {
                    break;
                }
                if (allowed(friend))
                {
                    friends.Add(friend);
                }
            }
            return friends;
        }

        /// <summary>
        /// Tries the dictionary key first, then scans for a matching fbuid field, so a friend
        /// stored under a different key is still found. A null fbuid or missing data returns null.
        /// </summary>
        public FacebookFriendPlayingGameMessage FriendForFbuid(string fbuid)
        {
            if (Data == null || fbuid == null)
            {
                return null;
            }

            FacebookFriendPlayingGameMessage friend;
            if (Data.data.TryGetValue(fbuid, out friend))
            {
                return friend;
            }
            foreach (FacebookFriendPlayingGameMessage candidate in Data.data.Values)
            {
                if (candidate.fbuid == fbuid)
                {
                    return candidate;
                }
            }
            return null;
        }

        /// <summary>
        /// Linear scan that returns the first friend with that profileId, or null.
        /// </summary>
        public FacebookFriendPlayingGameMessage FriendForProfileId(string profileId)
        {
            if (Data == null || profileId == null)
            {
                return null;
            }

            foreach (FacebookFriendPlayingGameMessage friend in Data.data.Values)
            {
                if (friend.profileId == profileId)
                {
                    return friend;
                }
            }
            return null;
        }

        private void Awake()
        {
            GameContextController.OnGameContextUpdated += HandleGameContextUpdated;
        }

        /// <summary>
        /// Unsubscribing keeps the static event from calling into a destroyed component.
        /// </summary>
        protected override void OnDestroy()
        {
            GameContextController.OnGameContextUpdated -= HandleGameContextUpdated;
            base.OnDestroy();
        }

        /// <summary>
        /// Only the presence of the key matters; its value is not read here.
        /// </summary>
        public void HandleGameContextUpdated(Dictionary<string, object> gameContextData)
        {
            if (gameContextData.ContainsKey("FacebookFriendsPlayingGame"))
            {
                lastUpdatedTime = Time.time;
            }
        }
    }
}

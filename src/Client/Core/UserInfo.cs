/*
 * Exposes the player's profile, held in the shared game-context data, as typed properties and
 * reports edits through one static event. Setters for level, experience, cash and favor write into
 * Data.UserInfo and then raise OnUserInfoChanged with the matching key. The sound setters instead
 * queue a change-event message carrying the whole sound settings object. The notification setter
 * does both. When the game context reports an update that includes "UserInfo", the handler raises
 * the event with the Default key; that subscription is added in Awake and removed in OnDestroy. No
 * getter checks for missing data; IsAvailable reports whether it exists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ChangeEvents = Belsavel.Core.ChangeEvents;

namespace Belsavel.Core
{
    using Belsavel.Core.GameContext;

    public class UserInfo : Belsavel.Core.GameContextModel<IUserInfoMessage, UserInfo>
    {        
        public delegate void UserInfoChanged(UserInfoKeyType keyType);

        /// <summary>
        /// Default marks a refresh of the whole record from the game context rather than an edit to
        /// a single field.
        /// </summary>
        public enum UserInfoKeyType
        {
            Default = 0,
            Level,
            Experience,
            Cash,
            FavorAmount,
            Notifications
        };

        /// <summary>
        /// Starting with an empty delegate lets the setters invoke the event without a null check,
        /// even when nothing has subscribed.
        /// </summary>
        public static event UserInfoChanged OnUserInfoChanged = delegate {};

        void Awake()
        {
            GameContextController.OnGameContextUpdated += HandleOnGameContextUpdated;
        }

		protected override void OnDestroy()
		{
			GameContextController.OnGameContextUpdated -= HandleOnGameContextUpdated;
		}

        /// <summary>
        /// True only when data is loaded and the id is zero or negative, for example id 0 gives
        /// true and id 42 gives false.
        /// </summary>
        public bool WasBootstrapped
        {
            get { return (IsAvailable() && Data.UserInfo.id <= 0); }
        }

        public int Id
        {
            get { return Data.UserInfo.id; }
        }

        public string MobId
        {
            get { return Data.UserInfo.mobId; }
        }

        public int Level
        {
            get { return Data.UserInfo.level; }
            set 
            {
                Data.UserInfo.level = value;
                OnUserInfoChanged(UserInfoKeyType.Level);
            }
        }

        public int Experience
        {
            get { return Data.UserInfo.experience; }
            set
            {
                Data.UserInfo.experience = value;
                OnUserInfoChanged(UserInfoKeyType.Experience);
            }
        }
        
        public int Cash
        {
            get
            {
                return Data.UserInfo.cash;
            }
            set
            {
                Data.UserInfo.cash = value;
                OnUserInfoChanged(UserInfoKeyType.Cash);
            }
        }

        public int FavorAmount
        {
            get
            {
                return Data.UserInfo.favorAmount;
            }
            set
            {
                Data.UserInfo.favorAmount = value;
                OnUserInfoChanged(UserInfoKeyType.FavorAmount);
            }
        }

        public bool EffectsSoundEnabled
        {
            get { return Data.UserInfo.settings.soundSettings.isEffectsSoundEnabled; }
            set
            {
                Data.UserInfo.settings.soundSettings.isEffectsSoundEnabled = value;
                // The whole sound settings object goes into the message, so both sound flags are
                // sent together; OnUserInfoChanged is not raised by this setter.
                new ChangeEvents.SoundSettingsChangeEventMessage(Data.UserInfo.settings.soundSettings).QueueEvent();
            }
        }

        public bool MusicSoundEnabled
        {
            get { return Data.UserInfo.settings.soundSettings.isMusicSoundEnabled; }
            set 
            {
                Data.UserInfo.settings.soundSettings.isMusicSoundEnabled = value;
                new ChangeEvents.SoundSettingsChangeEventMessage(Data.UserInfo.settings.soundSettings).QueueEvent();
            }
        }

        public bool AllLocalNotificationEnabled
        {
            get 
            { 
                // A missing notification settings object reads as disabled instead of throwing.
                if (Data.UserInfo.settings.notificationSettings == null)
                {
                    return false; 
                }
                return Data.UserInfo.settings.notificationSettings.isAllLocalNotificationEnabled;
            }
            set 
            { 
                // The settings object is created on first write, so setting the flag works even if
                // the server data had none.
                if (Data.UserInfo.settings.notificationSettings == null)
                {
                    Data.UserInfo.settings.notificationSettings = new NotificationSettingsMessage();
                }
                Data.UserInfo.settings.notificationSettings.isAllLocalNotificationEnabled = value; 
                // The queued message carries the settings object, and subscribers then get the
                // Notifications key.
                new ChangeEvents.NotificationSettingsChangeEventMessage(Data.UserInfo.settings.notificationSettings).QueueEvent();
                OnUserInfoChanged(UserInfoKeyType.Notifications);
            }
        }
        
        public int Happiness
        {
            get { return Data.UserInfo.happiness; }
        }
        
        public List<string> UnlockedItemIds
        {
            get { return Data.UserInfo.unlockedItemIds; }
        }
        
        /// <summary>
        /// Checking before adding keeps the list free of duplicates. Unlocking an item raises no
        /// change event.
        /// </summary>
        public void UnlockItem(string key)
        {
            if (!HasUnlockedItem(key))
            {
                Data.UserInfo.unlockedItemIds.Add(key);
            }
        }
        
        public bool HasUnlockedItem(string key)
        {
            return Data.UserInfo.unlockedItemIds.Contains(key);
        }
        
        public string Name
        {
            get { return Data.UserInfo.name; }
        }
        
        public long CashLastCheckpoint
        {
            get { return Data.UserInfo.cashLastCheckpoint; }
            // Unlike Cash, writing this checkpoint raises no event.
            set { Data.UserInfo.cashLastCheckpoint = value; }
        }
        
        public bool ReceivedFbInitialLoginBonus
        {
            get { return Data.UserInfo.receivedFbInitialLoginBonus; }
        }
        
        public bool LoggedInToFbAtLeastOnce
        {
            get { return Data.UserInfo.loggedInToFbAtLeastOnce; }
        }
        
        public bool IsPayer
        {
            get { return Data.UserInfo.isPayer; }
        }
        
        public int Source
        {
            get { return Data.UserInfo.source; }
        }

        /// <summary>
        /// Static, so it can be asked before any instance exists; it is true only when the instance
        /// exists and HasData holds.
        /// </summary>
        public static bool IsAvailable()
        {
            return (IsInstantiated() && Instance.HasData());
        }

		public override bool HasData()
		{
            return Data != null && Data.UserInfo != null;
		}

        private void HandleOnGameContextUpdated(Dictionary<string, object> updatedKeys)
        {
            // Any other keys in the update are ignored here.
            if (updatedKeys.ContainsKey("UserInfo"))
            {
                OnUserInfoChanged(UserInfoKeyType.Default);
            }
        }
    }
}

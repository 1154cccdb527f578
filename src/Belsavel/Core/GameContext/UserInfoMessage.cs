/*
 * Protobuf messages for a user's profile and resources, with nested settings for sound and
 * notifications. The constructors create the nested settings and the unlocked item list, so a
 * fresh UserInfoMessage has a non-null chain down to the two boolean settings messages. UserInfo
 * returns the instance itself, so it can stand wherever IUserInfoMessage is expected. The sound
 * and notification messages are the same types that the settings change events carry.
 */
using System.Collections.Generic;
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Core.GameContext
{
    [ProtoContract]
    public class UserInfoMessage : ProtobufMessage, IUserInfoMessage
    {
        public UserInfoMessage()
        {
            settings = new UserSettingsMessage();
            unlockedItemIds = new List<string>();
        }

        [ProtoMember(1)]
        public int id;

        [ProtoMember(2)]
        public string mobId;

        [ProtoMember(3)]
        public string name;

        [ProtoMember(4)]
        public int level;

        [ProtoMember(5)]
        public int experience;

        [ProtoMember(6)]
        public int cash;

        [ProtoMember(7)]
        public long cashLastCheckpoint;

        [ProtoMember(8)]
        public int favorAmount;

        [ProtoMember(9)]
        public int happiness;

        [ProtoMember(10)]
        public int energy;

        [ProtoMember(11)]
        public int maxEnergy;

        [ProtoMember(12)]
        public int energyLastCheckpoint;

        [ProtoMember(13)]
        public int source;

        [ProtoMember(14)]
        public bool isPayer;

        [ProtoMember(15)]
        public bool receivedFbInitialLoginBonus;

        [ProtoMember(16)]
        public bool loggedInToFbAtLeastOnce;

        [ProtoMember(17)]
        public long serverTime;

        /// <summary>
        /// OverwriteList makes deserializing into an existing instance replace this list instead of
        /// appending to it, so earlier items do not mix with the incoming ones.
        /// </summary>
        [ProtoMember(18, OverwriteList = true)]
        public List<string> unlockedItemIds;

        [ProtoMember(19)]
        public UserSettingsMessage settings;

        public UserInfoMessage UserInfo
        {
            get
            {
                return this;
            }
        }
    }

    [ProtoContract]
    public class UserSettingsMessage : ProtobufMessage
    {
        public UserSettingsMessage()
        {
            soundSettings = new SoundSettingsMessage();
            notificationSettings = new NotificationSettingsMessage();
        }

        [ProtoMember(1)]
        public SoundSettingsMessage soundSettings;

        [ProtoMember(2)]
        public NotificationSettingsMessage notificationSettings;
    }

    /// <summary>
    /// Both flags read as false when absent from the data.
    /// </summary>
    [ProtoContract]
    public class SoundSettingsMessage : ProtobufMessage
    {
        [ProtoMember(1)]
        public bool isEffectsSoundEnabled;

        [ProtoMember(2)]
        public bool isMusicSoundEnabled;
    }

    [ProtoContract]
    public class NotificationSettingsMessage : ProtobufMessage
    {
        [ProtoMember(1)]
        public bool isAllLocalNotificationEnabled;
    }
}

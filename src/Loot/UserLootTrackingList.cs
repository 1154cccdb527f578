/*
 * Game-context model that wraps a dictionary of loot tracking records keyed by drop id. The
 * indexer reads an entry directly, while LoadByDropId checks for the key first and returns null
 * when the id is absent.
 */
using System;
using System.Collections;

using ProtoBuf;

using Belsavel.Core;

namespace Belsavel.Loot
{
    [Serializable]
    [ProtoContract]
    public class UserLootTrackingList : GameContextModel<UserLootTrackingDictionaryMessage, UserLootTrackingList>
    {
        public UserLootTrackingMessage this[int dropId]
        {
            get
            {
                return Data.data[dropId];
            }
        }

        public bool ContainsDropId(int dropId)
        {
            return Data.data.ContainsKey(dropId);
        }

        public UserLootTrackingMessage LoadByDropId(int dropId)
        {
            if (!Data.data.ContainsKey(dropId))
            {
                return null;
            }
            return this[dropId];
        }

        public void UpdateOrAddUserLootTracking(UserLootTrackingMessage userLootTrackingMessage)
        {
            // The record is stored under its own dropId, so looking it up by that id finds it. A
            // later record with the same dropId replaces it.
            Data.data[userLootTrackingMessage.dropId] = userLootTrackingMessage;
        }

        public ICollection UserLootTracking
        {
            get
            {
                return Data.data.Values;
            }
        }
    }
}

/*
 * Game-context model of loot entries keyed by entry key. The indexer expects the key to exist,
 * while LoadByEntryKey checks first and returns null for a missing key.
 */
using System;
using ProtoBuf;
using Belsavel.Core;
using System.Collections;

namespace Belsavel.Loot
{
    [ProtoContract]
    [System.Serializable]
    public class LootEntryList : GameContextModel<LootEntryDictionaryMessage, LootEntryList>
    {
        public LootEntryMessage this[String entryKey]
        {
            get
            {
                return Data.data[entryKey];
            }
        }

        public bool ContainsKey(String entryKey)
        {                                                                                               
            return Data.data.ContainsKey(entryKey);
        }

        public LootEntryMessage LoadByEntryKey(String entryKey)
        {
            if (!Data.data.ContainsKey(entryKey))
            {
                return null;
            }
            
            return this[entryKey];
        }

        /// <summary>
        /// Returns every loot entry record held in the model.
        /// </summary>
        public ICollection LootPools
        {
            get
            {
                return Data.data.Values;
            }
        }
    }
}

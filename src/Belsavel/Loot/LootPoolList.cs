/*
 * Game-context model of loot pools keyed by drop key, which LootManager uses to resolve pools and
 * nested key rewards. LoadByDropKey returns null for an unknown key, while the indexer looks the
 * key up directly.
 */
using System;
using ProtoBuf;
using Belsavel.Core;
using System.Collections;

namespace Belsavel.Loot
{
    [ProtoContract]
    [System.Serializable]
    public class LootPoolList : GameContextModel<LootPoolDictionaryMessage, LootPoolList>
    {
        public LootPoolMessage this[String dropKey]
        {
            get
            {
                return Data.data[dropKey];
            }
        }

        public bool ContainsKey(String dropKey)
        {                                                                                               
            return Data.data.ContainsKey(dropKey);
        }

        public LootPoolMessage LoadByDropKey(String dropKey)
        {
            if (!Data.data.ContainsKey(dropKey))
            {
                return null;
            }
            
            return this[dropKey];
        }

        public ICollection LootPools
        {
            get
            {
                return Data.data.Values;
            }
        }
    }
}

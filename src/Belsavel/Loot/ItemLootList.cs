/*
 * Game-context model holding item loot records keyed by id, plus a static factory that hands out
 * the list loot code reads. The factory keeps an override slot and a default slot. GetItemLootList
 * returns the override when one is set; otherwise it lazily takes ItemLootList.Instance, caches it
 * as the default, and stores it in the override slot as well.
 */
using System;
using ProtoBuf;
using Belsavel.Core;
using System.Collections;
using System.Collections.Generic;

namespace Belsavel.Loot
{
    [ProtoContract]
    [System.Serializable]
    public class ItemLootList : GameContextModel<ItemLootDictionaryMessage, ItemLootList>, IItemLootList
    {
        /// <summary>
        /// Assumes the id exists; LoadById checks first and returns null for a missing id.
        /// </summary>
        public ItemLootMessage this[int id]
        {
            get
            {
                return Data.data[id];
            }
        }

        public bool ContainsKey(int id)
        {
            return Data.data.ContainsKey(id);
        }

        public ItemLootMessage LoadById(int id)
        {
            if (!Data.data.ContainsKey(id))
            {
                return null;
            }

            return this[id];
        }

        /// <summary>
        /// Scans every record and compares changeEvent by exact, case-sensitive string equality.
        /// Each match is wrapped in a new ItemLoot, and no match gives an empty list.
        /// </summary>
        public List<IItemLoot> LoadByChangeEventName(string changeEvent)
        {
            List<IItemLoot> results = new List<IItemLoot>();
            foreach (ItemLootMessage itemLootMessage in ItemLoots)
            {
                if (itemLootMessage.changeEvent == changeEvent)
                {
                    results.Add(new ItemLoot(itemLootMessage));
                }
            }

            return results;
        }

        public ICollection ItemLoots
        {
            get
            {
                return Data.data.Values;
            }
        }
    }

    public static class ItemLootListFactory
    {
        private static IItemLootList _itemLootListInstance;
        private static IItemLootList _defaultItemLootList;

        public static IItemLootList GetItemLootList()
        {
            if (_itemLootListInstance == null)
            {
                _itemLootListInstance = GetDefaultItemLootList();
            }
            return _itemLootListInstance;
        }

        public static IItemLootList GetDefaultItemLootList()
        {
            if (_defaultItemLootList == null)
            {
                _defaultItemLootList = ItemLootList.Instance;
            }
            return _defaultItemLootList;
        }

        /// <summary>
        /// Passing null clears the override, so the next GetItemLootList call falls back to the
        /// cached default.
        /// </summary>
        public static void SetItemLootList(IItemLootList itemLootList)
        {
            _itemLootListInstance = itemLootList;
        }
    }
}

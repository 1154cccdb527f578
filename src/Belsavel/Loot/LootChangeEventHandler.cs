/*
 * Hooks into change event submission to roll loot for events that support it. Before an event is
 * submitted, the handler gathers loot entry keys from item loot rules that match the event's class
 * name and pass their checks. LootManager then selects drops for those keys and grants them. The
 * handler returns a wrapper carrying the original event and the count of each drop id. Events that
 * are not loot events, and events with no keys, pass through unchanged.
 */
using System.Collections.Generic;
using UnityEngine;
using Belsavel.Core;
using Belsavel.Core.ChangeEvents;
using Belsavel.Core.Protobuf;

namespace Belsavel.Loot
{
    public class LootChangeEventHandler : MonoBehaviour, IChangeEventPreCommitHook
    {
        /// <summary>
        /// Registers this handler as a pre-submit hook; until Start runs, no events are edited.
        /// </summary>
        public void Start()
        {
            ChangeEventController.Instance.preSubmitHooks.Add(this);
        }

        public IChangeEvent EditChangeEventBeforeSubmit(IChangeEvent eventMessage, uint eventVersion)
        {
            if (!(eventMessage is ILootDropChangeEvent))
            {
                return eventMessage;
            }

            ILootDropChangeEvent lootDropChangeEvent = (ILootDropChangeEvent)eventMessage;
            // The event's own time is used for the rules' time-window checks.
            List<string> lootEntryKeys = LootEntryKeysForChangeEvent(lootDropChangeEvent, eventMessage.ChangeEventMessage.time);
            if (lootEntryKeys.Count <= 0)
            {
                return eventMessage;
            }

            string hashStringPrefix = lootDropChangeEvent.LootHashPrefix();
            List<ILootDropMessage> lootDrops = new List<ILootDropMessage>();
            // The prefix comes from the event, and LootManager extends it for each entry and pool
            // before rolling.
            LootManager.Instance.SelectLootForLootEntries(lootEntryKeys, hashStringPrefix, lootDrops);
            Dictionary<int, int> lootDropIds = LootManager.Instance.GiveRewardsForLootDrops(lootDrops, lootDropChangeEvent);

            LootChangeEventMessage lootChangeEvent = new LootChangeEventMessage(eventMessage);
            lootChangeEvent.wrappedChangeEventMessage = new SelfDescribingProtobufMessage((ISerializableByteArray)eventMessage);
            lootChangeEvent.lootDropIds = new IntToIntDictionaryMessage(lootDropIds);
            return lootChangeEvent;
        }

        private List<string> LootEntryKeysForChangeEvent(ILootDropChangeEvent lootChangeEvent, long now)
        {
            List<string> lootEntryKeys = new List<string>();
            // Rules are matched by the runtime type's short class name, without its namespace.
            string changeEventName = lootChangeEvent.GetType().Name;
            IItemLootList itemLootList = ItemLootListFactory.GetItemLootList();
            List<IItemLoot> itemLoots = itemLootList.LoadByChangeEventName(changeEventName);
            foreach (IItemLoot itemLoot in itemLoots)
            {
                if (itemLoot.VerifyChangeEvent(lootChangeEvent, now))
                {
                    lootEntryKeys.AddRange(itemLoot.LootEntryKeys);
                }
            }

            return lootEntryKeys;
        }
    }
}

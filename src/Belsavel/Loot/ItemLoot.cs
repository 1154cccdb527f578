/*
 * Wraps an ItemLootMessage and decides whether its loot entry keys apply to a change event at a
 * given time. Checks run in order: level bounds, then the time window, then quest activity. A zero
 * or negative bound means unbounded.
 */
using System;
using Belsavel.Core;
using Belsavel.Quests;

namespace Belsavel.Loot
{
    public class ItemLoot : IItemLoot
    {
        private ItemLootMessage _message;

        public ItemLoot(ItemLootMessage message)
        {
            this._message = message;
        }

        /// <summary>
        /// Passes as soon as any one listed quest is active; a null or empty quest list adds no
        /// quest condition. Example: startTime 100 fails at now 99 and passes at now 100.
        /// </summary>
        public Boolean IsItemLootValid(Int64 now)
        {
            Int32 level = UserInfo.Instance.Level;

            if (_message.minLevel > 0 && level < _message.minLevel)
            {
                return false;
            }
            if (_message.maxLevel > 0 && level > _message.maxLevel)
            {
                return false;
            }
            if (_message.startTime > 0 && now < _message.startTime)
            {
                return false;
            }
            if (_message.endTime > 0 && now > _message.endTime)
            {
                return false;
            }
            if (_message.activeQuestIds != null && _message.activeQuestIds.Length > 0)
            {
                foreach (int questId in _message.activeQuestIds)
                {
                    if (QuestManager.Instance.IsActiveQuest(questId))
                    {
                        return true;
                    }
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// The change event applies its own check only after the level, time and quest rules have
        /// passed.
        /// </summary>
        public Boolean VerifyChangeEvent(ILootDropChangeEvent changeEvent,  Int64 now)
        {
            if (!IsItemLootValid(now))
            {
                return false;
            }

            return changeEvent.IsValid(_message);
        }

        public String[] LootEntryKeys
        {
            get
            {
                return _message.lootEntryKeys;
            }
        }
    }
}

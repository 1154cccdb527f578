/*
 * Selects loot drops for a set of loot entries and grants their rewards. SelectLootForLootEntries
 * walks the entries in sorted order, and each entry rolls one drop per sorted pool key. A drop
 * whose reward is a key reward leads into a nested pool, and every final pick updates the per-drop
 * roll tracking of the pool it came from. GiveRewardsForLootDrops then counts the drops by id and
 * passes their reward descriptors to the handler factory that Awake built from a configured type.
 * Hash prefixes gain each entry's position, each pool's position and each nested pool key before
 * they reach SelectReward.
 */
using System;
using ProtoBuf;
using Belsavel.Core;
using UnityEngine;
using System.Collections.Generic;
using Belsavel.InteractiveReward;
using Belsavel.Rewards;

namespace Belsavel.Loot
{
	[System.Serializable]
    public class LootManager : Singleton<LootManager>
    {
		/// <summary>
		/// Created in Awake; GiveRewardsForLootDrops calls it, so it must be set before any rewards
		/// are given.
		/// </summary>
		public ILootDropHandlerFactory lootDropHandlerFactory;

		/// <summary>
		/// Limited to types implementing ILootDropHandlerFactory; the chosen type needs a public
		/// parameterless constructor because Awake uses Activator.CreateInstance.
		/// </summary>
		[TypeReferences.ClassImplements(typeof(ILootDropHandlerFactory))]
		public TypeReferences.ClassTypeReference lootDropHandlerFactoryType;

		public void Awake() {
			lootDropHandlerFactory = (ILootDropHandlerFactory) Activator.CreateInstance(lootDropHandlerFactoryType.Type);
		}

        /// <summary>
        /// Maps each drop id to the number of times it was selected; for example, drops with ids 5,
        /// 5 and 9 give {5: 2, 9: 1}. Drops with a null reward add no descriptor, and the handler
        /// is called even when the list is empty.
        /// </summary>
        public Dictionary<int, int> GiveRewardsForLootDrops(List<ILootDropMessage> lootDrops, ILootDropChangeEvent lootDropChangeEvent)
        {
            Dictionary<int, int> newLootIds = new Dictionary<int, int>();
            List<IRewardDescriptor> dropRewards = new List<IRewardDescriptor>();

            foreach (ILootDropMessage lootDrop in lootDrops)
            {
                int dropId = lootDrop.BaseLootDrop().id;
                int newCount = 1;
                if (newLootIds.ContainsKey(dropId))
                {
                    newCount += newLootIds[dropId];
                }
                newLootIds[dropId] = newCount;

                ILootDropRewardMessage lootDropRewardMessage = lootDrop.GetLootDropReward();
                if (lootDropRewardMessage != null)
                {
                    dropRewards.Add(lootDropRewardMessage.getReward());
                }
            }

			lootDropHandlerFactory.ApplyReward(dropRewards, lootDropChangeEvent);
            return newLootIds;
        }

        public void SelectLootForLootEntries(List<string> lootEntryKeys, string hashStringPrefix, List<ILootDropMessage> outLootDropIds)
        {
            List<string> sortedLootKeys = lootEntryKeys;
            // Sorts the caller's list in place because sortedLootKeys is the same list. Sorting
            // makes each entry's index, and so its hash prefix, independent of the input order.
            sortedLootKeys.Sort();
            int index = 0;
            foreach (string lootEntryKey in sortedLootKeys)
            {
                // Example: prefix "ev" gives "ev0" and "ev1" for the first two sorted entries, and
                // pools inside them extend these further.
                string lootPoolHashStringPrefix = hashStringPrefix + index;
                ++index;
                SelectLootForLootEntry(lootEntryKey, lootPoolHashStringPrefix, outLootDropIds);
            }
        }

        public void SelectLootForLootEntry(string lootEntryKey, string hashStringPrefix, List<ILootDropMessage> outLootDrops)
        {
            LootEntryMessage lootEntry = LootEntryList.Instance.LoadByEntryKey(lootEntryKey);
            if (lootEntry == null)
            {
                return;
            }

            // An entry outside the player's level range yields nothing; maxLevel 0 means no upper
            // bound.
            if (UserInfo.Instance.Level < lootEntry.minLevel)
            {
                return;
            }

            if (lootEntry.maxLevel > 0 && UserInfo.Instance.Level > lootEntry.maxLevel)
            {
                return;
            }

            // Sorts a copy, so the stored entry's pool key array keeps its order.
            List<string> sortedLootPoolKeys = new List<string>(lootEntry.lootPoolKeys);
            sortedLootPoolKeys.Sort();
            int index = 0;
            foreach (string lootPoolKey in sortedLootPoolKeys)
            {
                string lootPoolHashStringPrefix = hashStringPrefix + index;
                ++index;

                // A new list is made for each top-level pool, so loop detection covers only that
                // pool's nested chain.
                List<string> lootPoolKeysAlreadyRolled = new List<string>();
                LootPoolMessage lootPool = LootPoolList.Instance.LoadByDropKey(lootPoolKey);
                if (lootPool == null)
                {
                    continue;
                }

                // Find the first LootDrop we can get.
                ILootDropMessage lootDrop = lootPool.SelectReward(lootPoolHashStringPrefix);
                if (lootDrop == null)
                {
                    continue;
                }

                // Now, we've successfully selected a lootdrop from the lootPool.
                bool alreadyRolledLootPool = false;
                // Loop to drill into nested LootPools if there are any.
                ILootDropRewardMessage rewardMessage = lootDrop.GetLootDropReward();
                // Each key reward redirects to another pool. The current pool key is recorded, the
                // target pool is loaded, its key is appended to the hash prefix, and a new drop is
                // rolled from it. Example: pool A rolls a key to B, and B rolls a key back to A; A
                // is already recorded, so the loop stops and nothing is added.
                while (rewardMessage != null && rewardMessage is LootDropKeyRewardMessage)
                {
                    lootPoolKeysAlreadyRolled.Add(lootPool.dropKey);
                    LootDropKeyRewardMessage lootDropKey = (LootDropKeyRewardMessage)rewardMessage;
                    lootPool = LootPoolList.Instance.LoadByDropKey(lootDropKey.dropKey);
                    if (lootPool == null)
                    {
                        // A missing target pool ends the chain, and the check below then skips the
                        // drop.
                        break;
                    }

                    // Generate a new hash prefix for the nested loot.
                    lootPoolHashStringPrefix += lootPool.dropKey;
                    // Detect if we're in a loop.
                    if (lootPoolKeysAlreadyRolled.Contains(lootPool.dropKey))
                    {
                        alreadyRolledLootPool = true;
                        break;
                    }

                    // Get the new drop.
                    lootDrop = lootPool.SelectReward(lootPoolHashStringPrefix);
                    if (lootDrop == null)
                    {
                        // A nested pool that yields no drop also means nothing is added for this
                        // pool key.
                        break;
                    }

                    rewardMessage = lootDrop.GetLootDropReward();
                }

                // If we had a nested dropKey we already rolled, do nothing.
                if (!alreadyRolledLootPool && lootPool != null && lootDrop != null)
                {
                    // Only the pool that produced the final drop has its roll counts updated;
                    // pools passed through along a key chain are not.
                    UpdateNumRollsAfterLootPoolDrop(lootPool, lootDrop.BaseLootDrop().id);
                    outLootDrops.Add(lootDrop);
                }
            }
        }

        /// <summary>
        /// Reports whether a capped drop has gone maxRolls minus one rolls without being picked.
        /// Example: maxRolls 5 and numRolled 4 returns true, and a drop with no tracking record
        /// counts as 0 rolls. Drops with maxRolls of 0 or less never force.
        /// </summary>
        public bool ShouldForceLootDrop(ILootDropMessage lootDrop)
        {
            BaseLootDropMessage baseLootDrop = lootDrop.BaseLootDrop();
            if (baseLootDrop.maxRolls <= 0)
            {
                return false;
            }

            UserLootTrackingMessage lootTracking = UserLootTrackingList.Instance.LoadByDropId(baseLootDrop.id);
            int numRolled = 0;
            if (lootTracking != null)
            {
                numRolled = lootTracking.numRolled;
            }

            return numRolled >= (baseLootDrop.maxRolls - 1);
        }

        // Updates the userloottracking table after a drop is selected from a pool.
        public void UpdateNumRollsAfterLootPoolDrop(LootPoolMessage lootPool, int lootDropId)
        {
            // The picked drop resets to zero, and every other capped drop that passes IsValid gets
            // one more miss; drops that fail IsValid are left as they are. Example: capped drops 1
            // and 2 with drop 2 picked: drop 1 goes from 3 to 4 and drop 2 goes to 0.
            foreach (ILootDropMessage lootDrop in lootPool.lootDrops)
            {
                if (lootDrop.BaseLootDrop().maxRolls > 0 && lootDrop.IsValid())
                {
                    BaseLootDropMessage baseLootDrop = lootDrop.BaseLootDrop();
                    UserLootTrackingMessage userLootTracking = UserLootTrackingList.Instance.LoadByDropId(baseLootDrop.id);
                    if (userLootTracking == null)
                    {
                        // A drop with no record starts at zero before the update below.
                        userLootTracking = new UserLootTrackingMessage(baseLootDrop.id, 0);
                    }

                    if (baseLootDrop.id == lootDropId)
                    {
                        userLootTracking.numRolled = 0;
                    }
                    else
                    {
                        ++userLootTracking.numRolled;
                    }
                    UserLootTrackingList.Instance.UpdateOrAddUserLootTracking(userLootTracking);
                }
            }
        }
    }
}

/*
 * Holds a protobuf pool of loot drops under a dropKey and picks one reward from it. GetValidDrops
 * narrows the untyped lootDrops array to valid ILootDropMessage entries and prefers the drops that
 * LootManager marks as forced. SelectReward then walks that list by cumulative weight, using a
 * roll made from a hash of the input string and the current user's id.
 */
using System;
using System.Collections.Generic;

using ProtoBuf;

using Belsavel.Core;
using Belsavel.Core.Protobuf;

namespace Belsavel.Loot
{
    [Serializable]
    [ProtoContract]
    public class LootPoolMessage : ProtobufMessage
    {
        [ProtoMember(1)]
        public string dropKey;
        [ProtoMember(2, DynamicType = true, AsReference = true)]
        public object[] lootDrops;

        // SelectReward
        //
        // Picks one of the valid drops, weighted by each drop's weight, using a hash of the given string and the user's id.
        public ILootDropMessage SelectReward(string hashString)
        {
            List<ILootDropMessage> validDrops;
            int totalWeight = GetValidDrops(out validDrops);
            if (validDrops.Count <= 0)
            {
                return null;
            }
            if (totalWeight <= 0)
            {
                return null;
            }

            // Sorting fixes the order, using the drops' default comparison, before the weights are
            // walked. This way a given roll picks the same drop no matter what order lootDrops
            // arrived in.
            validDrops.Sort();
            int roll = MathUtils.ComputeHash(hashString, Singleton<UserInfo>.Instance.Id) % totalWeight;
            // Example: the weights are 3, 5 and 2, for a total of 10, and the roll is 6. The first
            // drop is skipped because 6 >= 3, and the roll becomes 3. The second drop is returned
            // because 3 < 5.
            for (int i = 0; i < validDrops.Count; i++)
            {
                ILootDropMessage drop = validDrops[i];
                if (roll < drop.BaseLootDrop().weight)
                {
                    return drop;
                }
                roll -= drop.BaseLootDrop().weight;
            }
            return null;
        }

        // GetValidDrops
        //
        // Collects the valid drops and returns their total weight. If any drop is forced, only the forced drops are returned.
        public int GetValidDrops(out List<ILootDropMessage> validLootDrops)
        {
            if (lootDrops == null)
            {
                validLootDrops = new List<ILootDropMessage>();
                return 0;
            }

            List<ILootDropMessage> forcedDrops = new List<ILootDropMessage>();
            List<ILootDropMessage> regularDrops = new List<ILootDropMessage>();
            int forcedWeight = 0;
            int regularWeight = 0;
            for (int i = 0; i < lootDrops.Length; i++)
            {
                ILootDropMessage drop = (ILootDropMessage)lootDrops[i];
                if (!drop.IsValid())
                {
                    continue;
                }

                if (Singleton<LootManager>.Instance.ShouldForceLootDrop(drop))
                {
                    forcedDrops.Add(drop);
                    forcedWeight += drop.BaseLootDrop().weight;
                }
                else
                {
                    regularDrops.Add(drop);
                    regularWeight += drop.BaseLootDrop().weight;
                }
            }

            // The forced list wins even when its total weight is 0. In that case SelectReward
            // returns null, even if valid regular drops exist.
            if (forcedDrops.Count > 0)
            {
                validLootDrops = forcedDrops;
                return forcedWeight;
            }

            validLootDrops = regularDrops;
            return regularWeight;
        }
    }
}

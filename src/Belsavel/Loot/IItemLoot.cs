/*
 * Loot entry contract that checks validity at a given time, verifies a drop change event and lists
 * its entry keys.
 */
using System;

namespace Belsavel.Loot
{
    public interface IItemLoot
    {
        Boolean IsItemLootValid(Int64 now);

        Boolean VerifyChangeEvent(ILootDropChangeEvent changeEvent, Int64 now);

        String[] LootEntryKeys { get; }
    }
}

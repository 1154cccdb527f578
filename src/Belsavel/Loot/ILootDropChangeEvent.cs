/*
 * Change event that can drop loot: it validates an item loot and supplies a hash prefix and a drop
 * position.
 */
using UnityEngine;

namespace Belsavel.Loot
{
    public interface ILootDropChangeEvent
    {
        bool IsValid(ItemLootMessage itemLoot);

        string LootHashPrefix();

        Vector3 DropPosition();
    }
}

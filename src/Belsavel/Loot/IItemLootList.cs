/*
 * Looks up the item loot entries registered for a change event name.
 */
using System.Collections.Generic;

namespace Belsavel.Loot
{
    public interface IItemLootList
    {
        List<IItemLoot> LoadByChangeEventName(string changeEvent);
    }
}

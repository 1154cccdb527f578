/*
 * Base event for anything that happens to one board cell. It pairs the shared header with a cell
 * id, and the cell-based events embed it and forward their loot checks, loot hash prefix and drop
 * position to it. The loot check and drop position look the cell up in CellRegistry at call time,
 * so their results depend on the board's current state rather than on anything stored in the
 * message.
 */
using Belsavel.CellBoard;
using Belsavel.Core.Protobuf;
using Belsavel.Loot;
using UnityEngine;
using ProtoBuf;

namespace Belsavel.Core.ChangeEvents
{
    [ProtoContract]
    public class CellChangeEventMessage : ProtobufMessage, IChangeEvent, ISerializableByteArray, ILootDropChangeEvent
    {
        [ProtoMember(1, Name = "changeEventMessage", IsRequired = true)]
        public ChangeEventMessage ChangeEventMessage { get; private set; }

        [ProtoMember(2)]
        public ulong cellId;

        public CellChangeEventMessage()
        {
        }

        public CellChangeEventMessage(ulong cellId) : this()
        {
            this.ChangeEventMessage = new ChangeEventMessage();
            this.cellId = cellId;
        }

        public bool IsValid(ItemLootMessage itemLoot)
        {
            // A missing cell, or a cell holding a different item, makes the loot invalid.
            Cell cell = CellRegistry.Instance.GetCellById(cellId);
            if (cell == null)
            {
                return false;
            }
            if (cell.ItemId != itemLoot.itemId)
            {
                return false;
            }
            // A secondaryItemId of 0 or below skips this check. Otherwise, either the base cell's
            // secondaryItemId or its craftId must equal it.
            if (itemLoot.secondaryItemId > 0)
            {
                if (cell.CellInfo.BaseCell.secondaryItemId != itemLoot.secondaryItemId &&
                    cell.CellInfo.BaseCell.craftId != itemLoot.secondaryItemId)
                {
                    return false;
                }
            }
            return true;
        }

		public string LootHashPrefix()
		{
			// Joins decimal strings without separators, so version 3, time 1000 and cellId 42 give
			// "3100042".
			return ChangeEventMessage.version.ToString() + ChangeEventMessage.time.ToString() + cellId.ToString();
		}

        public Vector3 DropPosition()
        {
            Cell cell = CellRegistry.Instance.GetCellById(cellId);
            if (cell != null)
            {
                return cell.transform.position;
            }
            else
            {
                // A cell that is no longer in the registry drops loot at the world origin.
                return Vector3.zero;
            }
        }
    }
}

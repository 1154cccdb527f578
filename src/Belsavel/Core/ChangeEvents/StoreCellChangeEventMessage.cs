/*
 * Protobuf change event for moving one cell into storage, identified only by cell id. The loot
 * check, loot hash prefix and drop position are forwarded to the nested cell message and its live
 * registry lookup.
 */
using Belsavel.CellBoard;
using Belsavel.Core.Protobuf;
using Belsavel.Loot;
using UnityEngine;
using ProtoBuf;

namespace Belsavel.Core.ChangeEvents
{
    [ProtoContract]
    public class StoreCellChangeEventMessage : ProtobufMessage, IChangeEvent, ISerializableByteArray, ILootDropChangeEvent
    {
        [ProtoMember(1, IsRequired = true)]
        public CellChangeEventMessage cellChangeEventMessage;

        public StoreCellChangeEventMessage()
        {
        }

        public StoreCellChangeEventMessage(ulong cellId) : this()
        {
            this.cellChangeEventMessage = new CellChangeEventMessage(cellId);
        }

        public ChangeEventMessage ChangeEventMessage
        {
            get
            {
                return this.cellChangeEventMessage.ChangeEventMessage;
            }
        }

        public bool IsValid(ItemLootMessage itemLoot)
        {
            // Returns false once the cell has left CellRegistry.
            return this.cellChangeEventMessage.IsValid(itemLoot);
        }

        public string LootHashPrefix()
        {
            // The StoreCellChangeEventMessage suffix keeps this hash apart from a sell or tap on
            // the same cell with the same header.
            return this.cellChangeEventMessage.LootHashPrefix() + this.GetType().Name;
        }

        public Vector3 DropPosition()
        {
            return this.cellChangeEventMessage.DropPosition();
        }
    }
}

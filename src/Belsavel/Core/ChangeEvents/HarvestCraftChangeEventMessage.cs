/*
 * Protobuf change event for harvesting a craft from a cell, recording the product item id next to
 * the nested cell message. The loot check, loot hash prefix and drop position all come from that
 * nested message.
 */
using Belsavel.CellBoard;
using Belsavel.Core.Protobuf;
using Belsavel.Loot;
using UnityEngine;
using ProtoBuf;

namespace Belsavel.Core.ChangeEvents
{
    [ProtoContract]
    public class HarvestCraftChangeEventMessage : ProtobufMessage, IChangeEvent, ISerializableByteArray, ILootDropChangeEvent
    {
        [ProtoMember(1, IsRequired = true)]
        public CellChangeEventMessage cellChangeEventMessage;
        [ProtoMember(2)]
        public int productItemId;

        public HarvestCraftChangeEventMessage()
        {
        }

        public HarvestCraftChangeEventMessage(ulong cellId, int productItemId) : this()
        {
            this.cellChangeEventMessage = new CellChangeEventMessage(cellId);
            this.productItemId = productItemId;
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
            // Checks the loot against the cell's current item in the registry, not against
            // productItemId.
            return this.cellChangeEventMessage.IsValid(itemLoot);
        }

        public string LootHashPrefix()
        {
            // A cell prefix of "3100042" gives "3100042HarvestCraftChangeEventMessage" here.
            return this.cellChangeEventMessage.LootHashPrefix() + this.GetType().Name;
        }

        public Vector3 DropPosition()
        {
            // Falls back to the world origin when the cell is missing from the registry.
            return this.cellChangeEventMessage.DropPosition();
        }
    }
}

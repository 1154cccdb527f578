/*
 * Protobuf change event for starting a craft on a cell, recording the craft id next to the nested
 * cell message. The nested message handles the loot check, loot hash prefix and drop position.
 */
using Belsavel.CellBoard;
using Belsavel.Core.Protobuf;
using Belsavel.Loot;
using UnityEngine;
using ProtoBuf;

namespace Belsavel.Core.ChangeEvents
{
    [ProtoContract]
    public class StartCraftChangeEventMessage : ProtobufMessage, IChangeEvent, ISerializableByteArray, ILootDropChangeEvent
    {
        [ProtoMember(1, IsRequired = true)]
        public CellChangeEventMessage cellChangeEventMessage;

        [ProtoMember(2)]
        public int craftId;

        public StartCraftChangeEventMessage()
        {
        }

        /// <summary>
        /// Takes craftId before cellId, the reverse of the cell-first order used by the other cell
        /// event constructors.
        /// </summary>
        public StartCraftChangeEventMessage(int craftId, ulong cellId) : this()
        {
            this.cellChangeEventMessage = new CellChangeEventMessage(cellId);
            this.craftId = craftId;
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
            // Loot passes only if the registry's cell holds the loot's item id, regardless of
            // craftId. A secondary item id may still match the base cell's craftId.
            return this.cellChangeEventMessage.IsValid(itemLoot);
        }

        public string LootHashPrefix()
        {
            return this.cellChangeEventMessage.LootHashPrefix() + this.GetType().Name;
        }

        public Vector3 DropPosition()
        {
            return this.cellChangeEventMessage.DropPosition();
        }
    }
}

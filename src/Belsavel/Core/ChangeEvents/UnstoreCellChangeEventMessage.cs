/*
 * Protobuf change event for taking a stored item back onto the board as a cell, with target
 * coordinates, rotation and item id beside the nested cell message. AddCellChangeEventMessage has
 * the same fields. Here, however, the loot check and drop position go through the nested message
 * and the registry's cell, not through the stored item id and target coordinates.
 */
using Belsavel.CellBoard;
using Belsavel.Core.Protobuf;
using Belsavel.Loot;
using UnityEngine;
using ProtoBuf;

namespace Belsavel.Core.ChangeEvents
{
    [ProtoContract]
    public class UnstoreCellChangeEventMessage : ProtobufMessage, IChangeEvent, ISerializableByteArray, ILootDropChangeEvent
    {
        [ProtoMember(1, IsRequired = true)]
        public CellChangeEventMessage cellChangeEventMessage;

        //target cell props
        [S8ServerDefaultValue(0)]
        [ProtoMember(2)]
        public int targetX;

        [ProtoMember(3)]
        [S8ServerDefaultValue(0)]
        public int targetZ;

        [S8ServerDefaultValue(0)]
        [ProtoMember(4)]
        public int targetRotation;

        [S8ServerDefaultValue(0)]
        [ProtoMember(5)]
        public int itemId;

        public UnstoreCellChangeEventMessage()
        {
        }

        /// <summary>
        /// Records the target placement as given, and the nested message stamps the header time.
        /// </summary>
        public UnstoreCellChangeEventMessage(ulong cellId, int x, int z, int rotation, int itemId) : this()
        {
            this.cellChangeEventMessage = new CellChangeEventMessage(cellId);
            this.targetX = x;
            this.targetZ = z;
            this.targetRotation = rotation;
            this.itemId = itemId;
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
            // Ignores this event's own itemId and compares the loot with the registry cell's item.
            return this.cellChangeEventMessage.IsValid(itemLoot);
        }

        public string LootHashPrefix()
        {
            return this.cellChangeEventMessage.LootHashPrefix() + this.GetType().Name;
        }

        public Vector3 DropPosition()
        {
            // Uses the registered cell's transform instead of targetX and targetZ, falling back to
            // the origin when the cell is not registered.
            return this.cellChangeEventMessage.DropPosition();
        }
    }
}

/*
 * Protobuf change event for moving a cell to new server coordinates and a new rotation. The target
 * fields are filled either directly or from a CellMessage that describes the cell after the move.
 * The loot check and drop position come from the nested cell message, so the drop lands wherever
 * the registry's cell stands at call time rather than at targetX and targetZ.
 */
using Belsavel.CellBoard;
using Belsavel.Core.Protobuf;
using Belsavel.Loot;
using System.ComponentModel;
using UnityEngine;
using ProtoBuf;

namespace Belsavel.Core.ChangeEvents
{
    [ProtoContract]
    public class MoveCellChangeEventMessage : ProtobufMessage, IChangeEvent, ISerializableByteArray, ILootDropChangeEvent
    {
        [ProtoMember(1, IsRequired = true)]
        public CellChangeEventMessage cellChangeEventMessage;

        /// <summary>
        /// The System.ComponentModel DefaultValue tells protobuf-net to omit these fields when they
        /// equal 0.
        /// </summary>
        [DefaultValue(0)]
        [ProtoMember(2)]
        public int targetX;

        [DefaultValue(0)]
        [ProtoMember(3)]
        public int targetZ;

        [DefaultValue(0)]
        [ProtoMember(4)]
        public int targetRotation;

        public MoveCellChangeEventMessage()
        {
        }

        /// <summary>
        /// Leaves targetRotation at 0.
        /// </summary>
        public MoveCellChangeEventMessage(ulong cellId, int x, int z) : this()
        {
            this.cellChangeEventMessage = new CellChangeEventMessage(cellId);
            this.targetX = x;
            this.targetZ = z;
        }

        public MoveCellChangeEventMessage(CellMessage cellMessageAfterMove)
            : this(cellMessageAfterMove.cellId, cellMessageAfterMove.ServerX, cellMessageAfterMove.ServerZ)
        {
            // Rounds the Y Euler angle to whole degrees, so 89.6 becomes 90. Unity reports Y in
            // [0, 360), so 359.7 rounds to 360.
            this.targetRotation = Mathf.RoundToInt(cellMessageAfterMove.Rotation.eulerAngles.y);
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
            return this.cellChangeEventMessage.IsValid(itemLoot);
        }

        public string LootHashPrefix()
        {
            return this.cellChangeEventMessage.LootHashPrefix() + this.GetType().Name;
        }

        public Vector3 DropPosition()
        {
            return cellChangeEventMessage.DropPosition();
        }
    }
}

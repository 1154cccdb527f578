/*
 * Describes placing a new cell as a protobuf change event. A nested CellChangeEventMessage carries
 * the cell id and the shared version and time header. The target position, rotation and item id
 * travel as separate fields. As a loot-drop event, it checks loot against its own item id and
 * drops loot at its target coordinates, without consulting the cell registry.
 */
using Belsavel.CellBoard;
using Belsavel.Core.Protobuf;
using Belsavel.Loot;
using UnityEngine;
using ProtoBuf;

namespace Belsavel.Core.ChangeEvents
{
    [ProtoContract]
    public class AddCellChangeEventMessage : ProtobufMessage, IChangeEvent, ISerializableByteArray, ILootDropChangeEvent
    {
        [ProtoMember(1, IsRequired = true)]
        public CellChangeEventMessage cellChangeEventMessage;

        //target cell props
        [ProtoMember(2)]
        [S8ServerDefaultValue(0)]
        public int targetX;

        [ProtoMember(3)]
        [S8ServerDefaultValue(0)]
        public int targetZ;

        [ProtoMember(4)]
        [S8ServerDefaultValue(0)]
        public int targetRotation;

        [ProtoMember(5)]
        [S8ServerDefaultValue(0)]
        public int itemId;

        public AddCellChangeEventMessage()
        {
        }

        /// <summary>
        /// The nested message is created here, so the header time is taken when the event is built;
        /// the parameterless constructor leaves it null until deserialization fills it.
        /// </summary>
        public AddCellChangeEventMessage(ulong cellId, int x, int z, int rotation, int itemId) : this()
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
                // Throws NullReferenceException while cellChangeEventMessage is null.
                return this.cellChangeEventMessage.ChangeEventMessage;
            }
        }

        /// <summary>
        /// Compares only against the stored itemId, without the registry lookup that
        /// CellChangeEventMessage.IsValid performs.
        /// </summary>
        public bool IsValid(ItemLootMessage itemLoot)
        {
            return (this.itemId == itemLoot.itemId);
        }

        public string LootHashPrefix()
        {
            // Appending the type name keeps this prefix apart from other event types on the same
            // cell, so a cell prefix "3100042" becomes "3100042AddCellChangeEventMessage".
            return this.cellChangeEventMessage.LootHashPrefix() + this.GetType().Name;
        }

        public Vector3 DropPosition()
        {
            // Y is fixed at 0, so targetX 4 and targetZ 7 give the server vector (4, 0, 7) before
            // ServerToClientVector converts it.
            Vector3 serversidePosition = new Vector3((float)this.targetX, 0f, (float)this.targetZ);
            return serversidePosition.ServerToClientVector();
        }
    }
}

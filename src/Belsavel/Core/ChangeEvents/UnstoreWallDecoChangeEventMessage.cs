/*
 * Protobuf change event for taking a stored wall decoration back onto a wall at a grid x and z,
 * with an item id and orientation. It has no cell id and no loot-drop behaviour.
 */
using Belsavel.CellBoard;
using Belsavel.Core.Protobuf;
using UnityEngine;
using ProtoBuf;

namespace Belsavel.Core.ChangeEvents
{
    [ProtoContract]
    public class UnstoreWallDecoChangeEventMessage : ProtobufMessage, IChangeEvent, ISerializableByteArray
    {
        [ProtoMember(1, IsRequired = true)]
        public ChangeEventMessage ChangeEventMessage { get; set; }

        [S8ServerDefaultValue(0)]
        [ProtoMember(2)]
        public int x;

        [S8ServerDefaultValue(0)]
        [ProtoMember(3)]
        public int z;

        [S8ServerDefaultValue(0)]
        [ProtoMember(4)]
        public int itemId;

        [ProtoMember(5)]
        public WallOrientation orientation;

        public UnstoreWallDecoChangeEventMessage()
        {
            // The header is created even for a parameterless instance, with its time stamped here
            // and version 0 until assigned.
            this.ChangeEventMessage = new ChangeEventMessage();
        }

        public UnstoreWallDecoChangeEventMessage(int x, int z, int itemId, WallOrientation orientation)
            : this()
        {
            this.x = x;
            this.z = z;
            this.itemId = itemId;
            this.orientation = orientation;
        }
    }
}

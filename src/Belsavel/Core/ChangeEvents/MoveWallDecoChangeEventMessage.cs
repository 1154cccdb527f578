/*
 * Protobuf change event for moving a wall decoration. It carries both the old and new grid
 * position and orientation, together with the item id. The parameterless constructor creates the
 * header, so every instance has one, stamped at construction.
 */
using Belsavel.CellBoard;
using Belsavel.Core.Protobuf;
using UnityEngine;
using ProtoBuf;

namespace Belsavel.Core.ChangeEvents
{
    [ProtoContract]
    public class MoveWallDecoChangeEventMessage : ProtobufMessage, IChangeEvent, ISerializableByteArray
    {
        [ProtoMember(1, IsRequired = true)]
        public ChangeEventMessage ChangeEventMessage { get; set; }

        [ProtoMember(2)]
        [S8ServerDefaultValue(0)]
        public int x;

        [ProtoMember(3)]
        [S8ServerDefaultValue(0)]
        public int z;

        /// <summary>
        /// newX, newZ and newOrientation describe the destination, while x, z and orientation
        /// describe where the decoration stood.
        /// </summary>
        [ProtoMember(4)]
        [S8ServerDefaultValue(0)]
        public int newX;

        [ProtoMember(5)]
        [S8ServerDefaultValue(0)]
        public int newZ;

        [ProtoMember(6)]
        [S8ServerDefaultValue(0)]
        public int itemId;

        [ProtoMember(7)]
        public WallOrientation orientation;

        [ProtoMember(8)]
        public WallOrientation newOrientation;

        public MoveWallDecoChangeEventMessage()
        {
            this.ChangeEventMessage = new ChangeEventMessage();
        }

        public MoveWallDecoChangeEventMessage(IntVector2 point, IntVector2 newPoint, int itemId, WallOrientation orientation, WallOrientation newOrientation)
            : this()
        {
            this.x = point.x;
            // IntVector2.y holds the z grid coordinate, so a point (3, 8) is stored as x 3 and z
            // 8.
            this.z = point.y;
            this.newX = newPoint.x;
            this.newZ = newPoint.y;
            this.itemId = itemId;
            this.orientation = orientation;
            this.newOrientation = newOrientation;
        }
    }
}

/*
 * Protobuf change event for selling the wall decoration at a grid x and z with a given item id and
 * orientation. It has no cell id and no loot-drop behaviour.
 */
using Belsavel.CellBoard;
using Belsavel.Core.Protobuf;
using UnityEngine;
using ProtoBuf;

namespace Belsavel.Core.ChangeEvents
{
    [ProtoContract]
    public class SellWallDecoChangeEventMessage : ProtobufMessage, IChangeEvent, ISerializableByteArray
    {
        [ProtoMember(1, IsRequired = true)]
        public ChangeEventMessage ChangeEventMessage { get; set; }

        [ProtoMember(2)]
        [S8ServerDefaultValue(0)]
        public int x;

        [ProtoMember(3)]
        [S8ServerDefaultValue(0)]
        public int z;

        [ProtoMember(4)]
        [S8ServerDefaultValue(0)]
        public int itemId;

        [ProtoMember(5)]
        public WallOrientation orientation;

        public SellWallDecoChangeEventMessage()
        {
            // The header is created here, so even a parameterless instance has one. Its version
            // stays 0 until assigned, and ChangeEventMessage.Serialize rejects that value.
            this.ChangeEventMessage = new ChangeEventMessage();
        }

        public SellWallDecoChangeEventMessage(int x, int z, int itemId, WallOrientation orientation)
            : this()
        {
            this.x = x;
            this.z = z;
            this.itemId = itemId;
            this.orientation = orientation;
        }
    }
}

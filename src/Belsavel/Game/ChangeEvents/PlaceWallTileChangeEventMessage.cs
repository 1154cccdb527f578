/*
 * Protobuf change event for placing a wall tile. It holds the item id, server grid x and z, and
 * the wall orientation under fixed member numbers.
 */
using Belsavel.CellBoard;
using Belsavel.Core;
using Belsavel.Core.ChangeEvents;
using Belsavel.Core.Protobuf;
using UnityEngine;
using ProtoBuf;

namespace Belsavel.Game.ChangeEvents
{
    [ProtoContract]
    public class PlaceWallTileChangeEventMessage : ProtobufMessage, IChangeEvent, ISerializableByteArray
    {
        [ProtoMember(1, IsRequired = true)]
        public ChangeEventMessage ChangeEventMessage { get; set; }

        [ProtoMember(2)]
        [S8ServerDefaultValue(0)]
        public int itemId;

        [ProtoMember(3)]
        [S8ServerDefaultValue(0)]
        public int x;

        [ProtoMember(4)]
        [S8ServerDefaultValue(0)]
        public int z;

        [ProtoMember(5)]
        public WallOrientation orientation;

        /// <summary>
        /// Creating the inner ChangeEventMessage here keeps required member 1 from being empty.
        /// </summary>
        public PlaceWallTileChangeEventMessage()
        {
            this.ChangeEventMessage = new ChangeEventMessage();
        }

        /// <summary>
        /// The position is converted to server space and only x and z are kept. Mathf.RoundToInt
        /// rounds to the nearest whole number, and exact halves go to the even number; for example,
        /// 2.6 gives 3 and 2.5 gives 2.
        /// </summary>
        public PlaceWallTileChangeEventMessage(int itemId, Vector3 position, WallOrientation orientation) : this()
        {
            Vector3 serverPosition = CellBoardExtensions.ClientToServerVector(position);
            this.itemId = itemId;
            this.x = Mathf.RoundToInt(serverPosition.x);
            this.z = Mathf.RoundToInt(serverPosition.z);
            this.orientation = orientation;
        }
    }
}

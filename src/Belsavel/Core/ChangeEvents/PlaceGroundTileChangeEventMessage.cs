/*
 * Protobuf change event that records a ground tile placement: an item id and x and z positions at
 * tags 2 to 4, beside the ChangeEventMessage at tag 1. Unlike the other change events here, its
 * ChangeEventMessage setter is public.
 */
using Belsavel.CellBoard;
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Core.ChangeEvents
{
    [ProtoContract]
    public class PlaceGroundTileChangeEventMessage : ProtobufMessage, IChangeEvent, ISerializableByteArray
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

        public PlaceGroundTileChangeEventMessage()
        {
            this.ChangeEventMessage = new ChangeEventMessage();
        }

        /// <summary>
        /// Chains to the parameterless constructor, which creates the ChangeEventMessage. It keeps
        /// itemId as given and passes the grid coordinates through
        /// CellBoardExtensions.ClientToServerDistance, so x and z hold converted distances rather
        /// than raw grid cells.
        /// </summary>
        public PlaceGroundTileChangeEventMessage(int itemId, int gridX, int gridZ) : this()
        {
            this.itemId = itemId;
            this.x = CellBoardExtensions.ClientToServerDistance(gridX);
            this.z = CellBoardExtensions.ClientToServerDistance(gridZ);
        }
    }
}

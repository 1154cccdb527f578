/*
 * Protobuf message for one board slot: its x and y plus an optional tile message of any type. The
 * tile is not serialized itself; before serialization it is wrapped in a self-describing message
 * under tag 3, and after deserialization it is unwrapped again, with null staying null both ways.
 */
using System;
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Puzzle
{
    [Serializable]
    [ProtoContract]
    public class TileSlotMessage : ProtobufMessage
    {
        [ProtoMember(1)]
        public int x;

        [ProtoMember(2)]
        public int y;

        public ProtobufMessage tile;

        [ProtoMember(3)]
        private SelfDescribingProtobufMessage _tileMessage;

        public TileSlotMessage()
        {
        }

        [ProtoBeforeSerialization]
        private void BeforeSerialize()
        {
            _tileMessage = tile != null ? new SelfDescribingProtobufMessage(tile) : null;
        }

        [ProtoAfterDeserialization]
        private void AfterDeserialize()
        {
            tile = _tileMessage != null ? (ProtobufMessage)_tileMessage.GetContainedMessage() : null;
        }

        public override bool Equals(object obj)
        {
            TileSlotMessage other = obj as TileSlotMessage;
            if ((object)other == null)
            {
                return false;
            }
            if (x != other.x || y != other.y)
            {
                return false;
            }
            // Equal when the coordinates match and both tiles are null or the tile's Equals says
            // so.
            return Equals(tile, other.tile);
        }

        public override int GetHashCode()
        {
            // With x=2, y=3 and no tile: 0*397^2=2, then 2*397^3=793, then 793*397^0=314821.
            int hash = 0;
            hash = hash * 397 ^ x;
            hash = hash * 397 ^ y;
            hash = hash * 397 ^ (tile != null ? tile.GetHashCode() : 0);
            return hash;
        }
    }
}

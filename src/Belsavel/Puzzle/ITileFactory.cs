/*
 * Creates tiles from protobuf messages, either placed directly in a slot or falling into it from a
 * world position on a board.
 */
using Belsavel.Core.Protobuf;
using UnityEngine;

namespace Belsavel.Puzzle
{
    public interface ITileFactory
    {
        ITile MakeTileForSlot(ProtobufMessage message, ITileSlot slot);
        ITile MakeFallingTileForSlot(ProtobufMessage message, ITileSlot slot, Vector3 position, IPuzzleBoard board);
    }
}

/*
 * Holds a slot, a tile color and a special tile type, with no behavior.
 */
using Belsavel.Puzzle;

namespace Belsavel.Game
{
  /// <summary>
  /// SpecialTileDescriptor
  /// </summary>
  public class SpecialTileDescriptor
  {
    public TileSlot slot;
    public Tile.Color tileColor;
    public SpecialTileType specialTileType;
  }
}

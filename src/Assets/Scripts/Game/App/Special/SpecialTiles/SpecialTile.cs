/*
 * Defines the base for special tiles. Each subclass supplies its type, whether other specials
 * affect it, whether it fires on its own, and how it applies to a slot. Instances sort by their
 * SpecialTileType value.
 */
using System;
using Belsavel.Puzzle;

namespace Belsavel.Game
{
  /// <summary>
  /// SpecialTile
  /// </summary>
  public abstract class SpecialTile : IComparable
  {   
    public abstract SpecialTileType Type { get; }
    public bool shouldNotApply = false;
    
    public abstract bool AffectedBySpecialTile(SpecialTileType otherSpecialTileType);
    public abstract bool AutoActivate();
    public abstract void Apply(TileSlot slot, AppBoardController boardController, SpecialTileActivation activatingSpecial);

    /// <summary>
    /// Orders tiles by their Type enum value. A null argument sorts before this tile, and any
    /// argument that is not a SpecialTile throws ArgumentException.
    /// </summary>
    public int CompareTo(object other)
    {
      if (other == null) 
      {
        return 1;
      }
      
      SpecialTile otherAsSpecialTile = other as SpecialTile;
      if (otherAsSpecialTile == null) 
      {
        throw new ArgumentException();
      }
      
      if (Type < otherAsSpecialTile.Type)
      {
        return -1;
      }
      if (Type > otherAsSpecialTile.Type)
      {
        return 1;
      }
      
      return 0;
    }
  }
}

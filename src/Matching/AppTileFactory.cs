/*
 * Builds tiles from AppTileMessage data. The message's primary type selects a primary-property
 * class, that property is configured from the message, and the tile is bound to its slot. Falling
 * tiles take the same path, then have their object placed at the given position and are marked
 * Falling.
 */
using Belsavel.Core.Protobuf;
using Belsavel.Puzzle;
using UnityEngine;

namespace Belsavel.Game
{
	public class AppTileFactory : ITileFactory
	{
		public AppTileFactory()
		{
		}
		
		/// <summary>
		/// Both arguments are cast to the app types, so any other message or slot type throws
		/// InvalidCastException.
		/// </summary>
		public ITile MakeTileForSlot(ProtobufMessage message, ITileSlot slot)
		{
			Tile t = TileForAppTileMessage((AppTileMessage)message);
			
			t.AssignSlot((TileSlot)slot);
			return t;
		}
		
		public ITile MakeFallingTileForSlot(ProtobufMessage message, ITileSlot slot, Vector3 position, IPuzzleBoard board)
		{
			// The slot is assigned before SetupTileObject runs, so the tile is already bound when
			// its object is placed.
			Tile tile = (Tile)MakeTileForSlot((AppTileMessage)message, slot);
			tile.SetupTileObject(position, (TileSlot)slot, true);
			tile.TileState = Tile.State.Falling;
			return tile;
		}
		
		/// <summary>
		/// The message's primary type must be one that SetTilePrimaryProperty handles, since
		/// SetupWithMessage is called on whatever property that method leaves on the new tile.
		/// </summary>
		private Tile TileForAppTileMessage(AppTileMessage message)
		{
			Tile tile = new Tile();
			SetTilePrimaryProperty(message.primary.type, tile);
			tile.PrimaryProperty.SetupWithMessage(message.primary.Property());
			return tile;
		}
		
		/// <summary>
		/// Virtual, so a subclass can map further types or substitute classes. Each case creates a
		/// fresh property instance, and a type without a case leaves PrimaryProperty unchanged.
		/// </summary>
		protected virtual void SetTilePrimaryProperty(TilePrimaryPropertyType type, Tile t)
		{
			switch (type)
			{
				case TilePrimaryPropertyType.Colored:
					t.PrimaryProperty = new TilePrimaryPropertyColored();
					break;
				
				case TilePrimaryPropertyType.Special:
					t.PrimaryProperty = new TilePrimaryPropertySpecial();
					break;
				
				case TilePrimaryPropertyType.DropIngredient:
					t.PrimaryProperty = new TilePrimaryPropertyDropIngredient();
					break;
				
				case TilePrimaryPropertyType.Deadweight:
					t.PrimaryProperty = new TilePrimaryPropertyDeadweight();
					break;
				
				case TilePrimaryPropertyType.Breakable:
					t.PrimaryProperty = new TilePrimaryPropertyBreakable();
					break;
				
				case TilePrimaryPropertyType.Chargeable:
					t.PrimaryProperty = new TilePrimaryPropertyChargeable();
					break;
				
				case TilePrimaryPropertyType.Pinata:
					t.PrimaryProperty = new TilePrimaryPropertyPinata();
					break;
				
				case TilePrimaryPropertyType.Splitter:
					t.PrimaryProperty = new TilePrimaryPropertySplitter();
					break;
				
				case TilePrimaryPropertyType.Spreadable:
					t.PrimaryProperty = new TilePrimaryPropertySpreadable();
					break;
				
				case TilePrimaryPropertyType.SpreadablePlus:
					t.PrimaryProperty = new TilePrimaryPropertySpreadablePlus();
					break;
				
				case TilePrimaryPropertyType.Control:
					t.PrimaryProperty = new TilePrimaryPropertyControl();
					break;
				
				case TilePrimaryPropertyType.FireworkPad:
					t.PrimaryProperty = new TilePrimaryPropertyFireworkPad();
					break;
				
				case TilePrimaryPropertyType.Burrow:
					t.PrimaryProperty = new TilePrimaryPropertyBurrow();
					break;
			}
		}
	}
}

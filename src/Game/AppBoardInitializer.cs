/*
 * Builds a board from level data in two phases. SetupBoard copies each slot's type, flags and
 * properties, places the tiles given in the level data, and records normal slots that have no
 * tile. FillBoard then asks the board's tile picker to fill those recorded slots. Because the
 * record is an instance field, FillBoard has to follow SetupBoard on the same initializer. After
 * tiles are placed, each one gets its world position, and SetupBoard then sets up conveyor belts,
 * chains and chain locks.
 */
using System.Collections.Generic;
using Belsavel.Puzzle;
using Belsavel.Levels;

namespace Belsavel.Game
{
	public class AppBoardInitializer : IBoardInitializer
	{
		List<ITileSlot> tileSlotsToFill = new List<ITileSlot>();

		public AppBoardInitializer()
		{
		}
		
		public void SetupBoard(ILevelDataMessage levelData, IPuzzleBoard board)
		{
			// These casts throw if the level data or the board are not the app-specific types.
			var appLevel = (AppLevelDataMessage)levelData;
			var appBoard = (AppPuzzleBoard)board;
			// Clearing drops slots recorded by an earlier call, so FillBoard only fills this
			// level's empty slots.
			tileSlotsToFill.Clear();

			foreach (var slotData in appLevel.appLevel.slots)
			{
				var slot = board.SlotAtPosition<TileSlot>(slotData.tileSlot.x, slotData.tileSlot.y);
				slot.SlotType = slotData.type;
				slot.NoBossToss = slotData.noBossToss;
				slot.DeprioritizeFirework = slotData.deprioritizeFirework;
				slot.NoSplitter = slotData.noSplitter;

				foreach (var tileProperty in slotData.properties.Properties)
				{
					// Properties the factory cannot build come back null and are skipped.
					var property = TileSlotPropertyFactory.TileSlotPropertyForProtobufMessage(tileProperty.Key, tileProperty.Value);

					if (property == null)
					{
						continue;
					}

					slot.AddProperty(tileProperty.Key, property);
				}

				switch(slot.SlotType)
				{
				case TileSlot.Type.Normal:
					if (!slotData.dontFill)
					{
						var tileMessage = (AppTileMessage)slotData.tileSlot.tile;
						// A missing tile, or one whose primary property is None, marks the slot
						// for FillBoard; the continue moves on to the next slot in the outer loop.
						if (tileMessage == null || tileMessage.primary.type == TilePrimaryPropertyType.None)
						{
							tileSlotsToFill.Add(slot);
							continue;
						}

						board.AddTileAtSlot(slot, tileMessage);
					}
					break;
				}
			}

			// Tiles placed from the level data get their world position here; picker-filled tiles
			// get theirs in FillBoard.
			var slotsWithTile = board.SlotWithTileEnumerator<TileSlot>();
			while (slotsWithTile.MoveNext())
			{
				var slot = slotsWithTile.Current;
				var tile = slot.TileObject;
				tile.SetupTileObject(board.WorldPositionFromGamePosition(slot.X, slot.Y), slot, true);
			}

			appBoard.SetupConveyorBelts(appLevel.appLevel);
			appBoard.SetupChains(updateDirections: true);
			appBoard.SetupChainLocks(appLevel.appLevel);
		}

		public void FillBoard(ILevelDataMessage levelData, IPuzzleBoard board)
		{
			board.TilePicker.FillBoard(tileSlotsToFill, levelData, board);

			foreach (TileSlot slot in tileSlotsToFill)
			{
				var tile = slot.TileObject;

				// Slots the picker left empty are skipped.
				if (tile == null)
					continue;

				tile.SetupTileObject(board.WorldPositionFromGamePosition(slot.X, slot.Y), slot, true);
			}
		}
	}
}

/*
 * Plays scripted swaps on levels 20, 21 and 22 and checks how each obstacle reacts. Tiles and
 * slots are read straight from BoardTests.Board by column and row. Swap records the moves left,
 * sends the swap, and waits until a move has been spent and the board has settled, so every
 * assertion after it sees the final state of that move. Slot, Property and TilesOf are read-only
 * helpers. Property yields null for an empty slot or for a tile of another kind, and TilesOf
 * collects only the matching primary properties across the whole board.
 */
using System.Linq;
using Belsavel.Game;
using Xunit;

namespace Program.Tests
{
	public class ObstacleTests
	{
		// Levels 20 and 21: each tile obstacle sits beside a known swap (the levels' names say where).
		[Fact]
		public void TileObstaclesReactToTheMatchesBesideThem()
		{
			using (Session session = new Session())
			{
				BoardTests.StartLevel(session, 20);
				// The tile is held by reference because the swap below moves it; its new slot is
				// then found from the tile itself.
				Tile deadweight = Slot(4, 5).TileObject;
				Swap(session, 2, 6, 2, 7);
				Assert.Equal(1, Property<TilePrimaryPropertyChargeable>(0, 6).message.charge);
				Assert.Equal(1, Property<TilePrimaryPropertyBreakable>(1, 8).message.count);
				Swap(session, 4, 6, 4, 7);
				Assert.Equal(4, deadweight.SlotX);
				// The tile must stay in column 4, end on a larger row index than 5, and be the
				// tile that slot actually holds.
				Assert.True(deadweight.SlotY > 5 && Slot(4, deadweight.SlotY).TileObject == deadweight);
				Assert.Null(Property<TilePrimaryPropertyBreakable>(3, 5));
				Assert.Equal(1, Property<TilePrimaryPropertyBreakable>(5, 5).message.count);
				Assert.Empty(TilesOf<TilePrimaryPropertyChargeable>());
				// Takes the text after "goal: " up to the end of that line, so only the goal line
				// is searched for the chargeable obstacle.
				Assert.DoesNotContain("Chargeable", BoardTests.Look(session).Split("goal: ")[1].Split('\n')[0]);
				TilePrimaryPropertyPinata pinata = Property<TilePrimaryPropertyPinata>(7, 8);
				// Counts the Color6 tiles before the pinata goes off, so the later wait can expect
				// exactly five more.
				int pinataColor = TilesOf<TilePrimaryPropertyColored>().Count(c => c.message.color == Tile.Color.Color6);
				// Uses session.Run instead of Swap, so the waits below can watch each pinata stage
				// as it comes, not only the settled board.
				session.Run("swap 8 6 8 7");
				Assert.True(session.RunUntil(pinata.InExplodingStage, 300), BoardTests.Look(session));
				Assert.True(session.RunUntil(() => pinata.message.stage == 1, 300), BoardTests.Look(session));
				Assert.True(session.RunUntil(() => TilesOf<TilePrimaryPropertyColored>().Count(c => c.message.color == Tile.Color.Color6) == pinataColor + 5, 300), BoardTests.Look(session));
				Assert.True(session.RunUntil(() => TilesOf<TilePrimaryPropertySplitter>().Count(s => s.message.hitpoints == 1) == 2, 600), BoardTests.Look(session));

				// Starting level 21 in the same session replaces the board, so the helpers now
				// read the new level.
				BoardTests.StartLevel(session, 21);
				Swap(session, 2, 6, 2, 7);
				Assert.Null(Property<TilePrimaryPropertyBurrow>(1, 8));
				Assert.Equal(BurrowState.Reinforced, Property<TilePrimaryPropertyBurrow>(4, 4).State);
				// The indexes 0 to 8 walk the 3 by 3 block from (3,3) to (5,5): i % 3 is the
				// column offset and i / 3 the row offset. For example, i = 7 gives slot (4,5).
				// Eight of the nine slots must be trapped.
				Assert.Equal(8, Enumerable.Range(0, 9).Count(i => Slot(3 + i % 3, 3 + i / 3).properties.ContainsKey(TileSlotPropertyType.Trapped)));
				Assert.Equal(2, TilesOf<TilePrimaryPropertySpreadable>().Length);
				Assert.Equal(2, Property<TilePrimaryPropertySpreadablePlus>(1, 4).SpreadablePlusCurrentLayer());
				Assert.Equal(2, TilesOf<TilePrimaryPropertySpreadablePlus>().Length);
				TilePrimaryPropertyFireworkPad pad = Property<TilePrimaryPropertyFireworkPad>(4, 8);
				session.Run("swap 8 6 8 7");
				// The waits follow the order the test expects: first the control at (7,8) turns
				// on, then the pad fires, with a longer limit for the pad.
				Assert.True(session.RunUntil(() => Property<TilePrimaryPropertyControl>(7, 8).IsOn(), 300), BoardTests.Look(session));
				Assert.True(session.RunUntil(() => pad.GetState() == FireworkPadState.Fired, 600), BoardTests.Look(session));
			}
		}

		// Level 22: the lock's colour opens the chains; a match through a wall, a trap and glass breaks them; an ingredient lands on its target; the belt turns once a move.
		[Fact]
		public void SlotObstaclesGiveWayToMatchesAndTheBeltTurnsEachMove()
		{
			using (Session session = new Session())
			{
				BoardTests.StartLevel(session, 22);
				Tile onBelt = Slot(7, 0).TileObject;
				// The chained slots cannot be swapped while the lock is still closed.
				Assert.False(BoardTests.Board.IsValidMove(Slot(3, 4), Slot(3, 5)));
				Swap(session, 4, 1, 4, 2);
				// Flattens the locks of every colour, so no lock of any colour may remain.
				Assert.Empty(BoardTests.Board.colorToChainLocksMap.Values.SelectMany(locks => locks.Values));
				Assert.False(Slot(3, 4).properties.ContainsKey(TileSlotPropertyType.Chain) || Slot(4, 4).properties.ContainsKey(TileSlotPropertyType.Chain));
				// Each move turns the belt one step: the tile from (7,0) is at (8,0) after this
				// move and at (8,1) after the next one.
				Assert.Same(onBelt, Slot(8, 0).TileObject);
				Tile trapped = Slot(1, 8).TileObject;
				Swap(session, 2, 7, 2, 8);
				Assert.Same(onBelt, Slot(8, 1).TileObject);
				Assert.False(Slot(0, 8).properties.ContainsKey(TileSlotPropertyType.WallRight));
				Assert.False(Slot(1, 8).properties.ContainsKey(TileSlotPropertyType.Trapped));
				// The trap is gone, but the same tile stays in its slot.
				Assert.Same(trapped, Slot(1, 8).TileObject);
				Assert.Equal(0, Slot(2, 8).Property<TileSlotPropertyGlass>(TileSlotPropertyType.Glass).message.count);
				Tile ingredient = Slot(7, 7).TileObject;
				Swap(session, 8, 7, 8, 8);
				Assert.Equal(1, BoardTests.Game.WinCondition.WinConditionRemaining());
				// The ingredient tile is off the board and one win condition is left.
				Assert.DoesNotContain(BoardTests.Tiles(), slot => slot.TileObject == ingredient);
			}
		}

		private static TileSlot Slot(int x, int y)
		{
			return BoardTests.Board.SlotAtPosition<TileSlot>(x, y);
		}

		// The slot's tile's primary property, if the tile is of that kind.
		private static T Property<T>(int x, int y) where T : class, ITilePrimaryProperty
		{
			Tile tile = Slot(x, y).TileObject;
			// The "as" cast yields null for a tile of another kind, so callers can use Assert.Null
			// to show an obstacle has gone.
			return tile != null ? tile.PrimaryProperty as T : null;
		}

		// The primary properties of the board's tiles of that kind.
		private static T[] TilesOf<T>() where T : class, ITilePrimaryProperty
		{
			return BoardTests.Tiles().Select(slot => slot.TileObject.PrimaryProperty as T).Where(property => property != null).ToArray();
		}

		private static void Swap(Session session, int x1, int y1, int x2, int y2)
		{
			// Reading movesLeft first lets the wait tell a spent move from a refused swap; a
			// refused swap spends nothing and makes the wait run out at 900.
			int moves = BoardTests.Game.movesLeft;
			session.Run("swap " + x1 + " " + y1 + " " + x2 + " " + y2);
			Assert.True(session.RunUntil(() => BoardTests.Game.movesLeft < moves && BoardTests.Settled(), 900), BoardTests.Look(session));
		}
	}
}

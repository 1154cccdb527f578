/*
 * On entering the Reshuffling state it shows the EndGameTextNoMatches popup and counts the
 * reshuffle. About one second later it plays a shuffle sound and permutes the tiles of
 * reshufflable slots, trying up to 100 layouts. A layout is accepted when it has a suggested move
 * and no ready-made match. If none is found, the original layout is restored and TryToAddMatch
 * recolors three tiles around a valid swap; if that also fails, the game is marked impossible. The
 * state then waits until no shuffled tile is still Shuffling and returns to Matching.
 */
using System.Collections.Generic;
using UnityEngine;

using Belsavel.Core;

namespace Belsavel.Game {
public class AppBoardStateReshuffling : AppBoardStateBehaviour
{
	public static readonly string stateName = "Reshuffling";

	private const string SFX_BOARD_SHUFFLE = "sfx_board_shuffle.wav";

	/// <summary>
	/// After the reshuffle, OnStateUpdate prunes tiles that have left the Shuffling state; an empty
	/// list ends this state.
	/// </summary>
	private List<Tile> _tilesToShuffle = new List<Tile>();
	/// <summary>
	/// For one trial color, maps each recolored slot to the tile it replaced, so the tile can be
	/// put back or destroyed.
	/// </summary>
	private Dictionary<TileSlot, Tile> _tilesToRemove = new Dictionary<TileSlot, Tile>();
	private List<TileSlot> _tileSlotsToShuffle = new List<TileSlot>();
	/// <summary>
	/// The layout before shuffling, restored when all 100 attempts fail.
	/// </summary>
	private Dictionary<TileSlot, Tile> _originalConfiguration = new Dictionary<TileSlot, Tile>();
	/// <summary>
	/// Colors of Colored tiles listed in the board's ColorPicker falling probabilities.
	/// </summary>
	private List<Tile.Color> _colorsToAssign = new List<Tile.Color>();
	/// <summary>
	/// Candidate colors for one pattern, starting with colors already on its three slots and
	/// followed by the rest of _colorsToAssign.
	/// </summary>
	private List<Tile.Color> _colorsToCheck = new List<Tile.Color>();
	private List<PatternCheck> _patternsToCheck;

	private float _noMatchesDisplayTime;
	private bool _hasProcessedReshuffle;

	/// <summary>
	/// Built on first use; TryToAddMatch shuffles it in place, so the six checks run in a random
	/// order each time.
	/// </summary>
	private List<PatternCheck> _PatternsToCheck
	{
		get
		{
			if(_patternsToCheck == null)
			{
				_patternsToCheck = new List<PatternCheck>();
				_patternsToCheck.Add(CheckPattern1);
				_patternsToCheck.Add(CheckPattern2);
				_patternsToCheck.Add(CheckPattern3);
				_patternsToCheck.Add(CheckPattern4);
				_patternsToCheck.Add(CheckPattern5);
				_patternsToCheck.Add(CheckPattern6);
			}

			return _patternsToCheck;
		}
	}

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		AppBoardControllerObject.levelState.ignorePostSettleActions = true;
		AppBoardControllerObject.levelState.timesReshuffled++;
		_hasProcessedReshuffle = false;
		// The popup countdown in seconds; OnStateUpdate reshuffles once it drops below zero.
		_noMatchesDisplayTime = 1;

		Singleton<AppGameController>.Instance.ShowFlavorTextPopup("EndGameTextNoMatches", false);
	}

	void ReshuffleBoard()
	{
		_tileSlotsToShuffle.Clear();
		_tilesToShuffle.Clear();
		_originalConfiguration.Clear();

		// Caps the random attempts; after 100 rejected layouts the original layout is restored.
		int maxNumberOfTries = 100;

		var slotIterator = Board.SlotEnumerator<TileSlot>();
		while (slotIterator.MoveNext())
		{
			TileSlot slot = slotIterator.Current;
			// Only slots reporting Reshufflable take part, and their tiles are permuted among
			// those same slots.
			if (!slot.Reshufflable())
			{
				continue;
			}

			_tileSlotsToShuffle.Add(slot);
			_tilesToShuffle.Add(slot.TileObject);

			_originalConfiguration.Add(slot, slot.TileObject);
		}

		var finder = (MatchFinder)Board.MatchFinder;

		MatchedTiles workingOffset = MatchedTiles.Registry.Fetch();
		for (int i = 0; i < maxNumberOfTries; i++)
		{
			_tilesToShuffle.Shuffle();

			// place each tile in the new spot
			for (int j = 0; j < _tileSlotsToShuffle.Count; j++)
			{
				TileSlot slot = _tileSlotsToShuffle[j];
				Tile tile = _tilesToShuffle[j];

				// The Shuffling state marks the tile as moving; OnStateUpdate waits for every such
				// tile to leave it.
				tile.TileState = Tile.State.Shuffling;
				tile.AssignSlot(slot);
			}

			// try a suggested move
			if (finder.FindSuggestedTiles() == null)
			{
				// A layout with no suggested move is rejected outright.
				continue;
			}

			// make sure no matches
			bool isValid = false;
			// isValid becomes true when any slot already forms a match, and such a layout is
			// rejected, because the player should start from a board without a ready-made match.
			slotIterator = Board.SlotEnumerator<TileSlot>();
			while(slotIterator.MoveNext())
			{
				TileSlot cur = slotIterator.Current;
				Board.MatchFinder.FindMatchForTileSlot(cur, workingOffset);
				if(workingOffset.TileSlots.Count > 0)
				{
					isValid = true;
					break;
				}
			}

			if(isValid)
			{
				continue;
			}

			// found a valid configuration
			return;
		}

		// restore original position
		foreach (KeyValuePair<TileSlot, Tile> p in _originalConfiguration)
		{
			// Tiles return to their first slots and are set Idle, so OnStateUpdate drops them from
			// _tilesToShuffle on its next frame.
			p.Value.AssignSlot(p.Key);
			p.Value.TileState = Tile.State.Idle;
		}

		// add in a match
		if(!TryToAddMatch(_tileSlotsToShuffle))
		{
			// Reached only after 100 rejected layouts and no pattern that could be recolored.
			AppBoardControllerObject.SetGameIsImpossible(true);
		}
	}

	/// <summary>
	/// Prunes the given list in place down to slots whose tile has a Colored primary property, so
	/// the caller's list shrinks too. It then gathers spawnable colors and tries each slot, in
	/// random order, against the six patterns in random order. It returns true at the first pattern
	/// ValidateTileSlots accepts, and false when the list is empty or every pairing fails.
	/// </summary>
	public bool TryToAddMatch(List<TileSlot> slots)
	{
		ColorPicker possibleColors = (ColorPicker)AppBoardControllerObject.Board.TilePicker;

		// setup shapes
		for(int i = slots.Count - 1; i >= 0; i--)
		{
			// The walk goes backwards so RemoveAt does not skip the element after a removed one.
			if(slots[i].TileObject.PrimaryProperty.PropertyType() == TilePrimaryPropertyType.Colored)
			{
				continue;
			}
			slots.RemoveAt(i);
		}

		// find out the set of amalgamibles
		_colorsToAssign.Clear();
		// Only Colored entries contribute colors; other property types in the picker are skipped.
		foreach (AppTileMessage data in possibleColors.fallingProbabilities.Keys)
		{
			if (data.primary.type != TilePrimaryPropertyType.Colored)
			{
				continue;
			}

			TilePrimaryPropertyColoredMessage colorProp = (TilePrimaryPropertyColoredMessage)data.primary.Property();

			_colorsToAssign.Add(colorProp.color);
		}

		slots.Shuffle();

		AppPuzzleBoard board = (AppPuzzleBoard)AppBoardControllerObject.Board;

		_PatternsToCheck.Shuffle();

		for (int iSlot = 0; iSlot < slots.Count; iSlot++)
		{
			TileSlot slot = slots[iSlot];

			for (int iPattern = 0; iPattern < _PatternsToCheck.Count; iPattern++)
			{
				if(_PatternsToCheck[iPattern](slot, slots, board))
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// For each neighbour at offset (dx, dy), picks a fourth slot v. When dy &gt; 0, v sits one row
	/// past the neighbour and one column to either side, and neighbour2 is the slot on slot's
	/// column in v's row. For example, slot (3,3) and neighbour (3,4) give v (2,5) or (4,5) and
	/// neighbour2 (3,5); swapping v into (3,5) would line up (3,3), (3,4) and (3,5). Otherwise v is
	/// the neighbour shifted by dx and by ±1 in Y.
	/// </summary>
	bool CheckPattern1(TileSlot slot, List<TileSlot> slots, AppPuzzleBoard board)
	{
		for (int neighbourIndex = 0; neighbourIndex < slot.Neighbors.Count; neighbourIndex++)
		{
			TileSlot neighbour1 = (TileSlot)slot.Neighbors[neighbourIndex];
			int dx = neighbour1.X - slot.X;
			int dy = neighbour1.Y - slot.Y;

			int[] walking = new int[]
			                {
				-1, 1
			};
			for (int j = 0; j < walking.Length; j++)
			{
				TileSlot v = null;
				if (dy > 0)
				{
					v = board.SlotAtPosition<TileSlot>(neighbour1.X + walking[j], neighbour1.Y + dy);
				}
				else
				{
					v = board.SlotAtPosition<TileSlot>(neighbour1.X + dx, neighbour1.Y + walking[j]);
				}

				if (v == null)
				{
					continue;
				}

				TileSlot neighbour2 = board.SlotAtPosition<TileSlot>(slot.X, v.Y);

				if (ValidateTileSlots(slot, neighbour1, v, neighbour2, slots))
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// For each diagonal slot v = slot+(a,b), n1 = slot+(2a,b) and n2 = slot+(0,b). Swapping slot
	/// with n2 would complete the row of n2, v and n1. For example, slot (3,3) with a=b=1 gives v
	/// (4,4), n1 (5,4) and n2 (3,4).
	/// </summary>
	bool CheckPattern2(TileSlot slot, List<TileSlot> slots, AppPuzzleBoard board)
	{
		int[] walking = new int[]
		                {
			-1, 1
		};
		int[] walking2 = new int[]
		                 {
			-1, 1
		};
		for (int j = 0; j < walking.Length; j++)
		{
			for (int h = 0; h < walking2.Length; h++)
			{
				TileSlot v = board.SlotAtPosition<TileSlot>(slot.X + walking[j], slot.Y + walking2[h]);
				if (v == null)
				{
					continue;
				}

				TileSlot neighbour1 = board.SlotAtPosition<TileSlot>(v.X + walking[j], v.Y);
				if (neighbour1 == null)
				{
					continue;
				}

				TileSlot neighbour2 = board.SlotAtPosition<TileSlot>(slot.X, neighbour1.Y);

				if (ValidateTileSlots(v, neighbour1, slot, neighbour2, slots))
				{
					return true;
				}
			}
		}

		return false;
	}

	// this makes
	// X X o
	// o x X
	// o o X

	bool CheckPattern3(TileSlot slot, List<TileSlot> slots, AppPuzzleBoard board)
	{
		// With v = slot+(a,b), neighbour1 = slot+(a,2b) and neighbour2 = slot+(a,0), swapping slot
		// into neighbour2 completes that column. For example, slot (3,3) gives v (4,4), neighbour1
		// (4,5) and neighbour2 (4,3).
		int[] walking = new int[]
		                {
			-1, 1
		};
		int[] walking2 = new int[]
		                 {
			-1, 1
		};
		for (int j = 0; j < walking.Length; j++)
		{
			for (int h = 0; h < walking2.Length; h++)
			{
				TileSlot v = board.SlotAtPosition<TileSlot>(slot.X + walking[j], slot.Y + walking2[h]);
				if (v == null)
				{
					continue;
				}

				TileSlot neighbour1 = board.SlotAtPosition<TileSlot>(v.X, v.Y + walking2[h]);
				if (neighbour1 == null)
				{
					continue;
				}

				TileSlot neighbour2 = board.SlotAtPosition<TileSlot>(neighbour1.X, slot.Y);

				if (ValidateTileSlots(v, neighbour1, slot, neighbour2, slots))
				{
					return true;
				}
			}
		}

		return false;
	}

	// this makes
	// X o o
	// x o o
	// X X o

	bool CheckPattern4(TileSlot slot, List<TileSlot> slots, AppPuzzleBoard board)
	{
		// With v = slot+(a,b), neighbour1 = slot+(2a,0) and neighbour2 = slot+(a,0), swapping v
		// down into neighbour2 completes the row of slot, neighbour2 and neighbour1. For example,
		// slot (3,3) gives (5,3), with v (4,4) moving to (4,3).
		int[] walking = new int[]
		                {
			-1, 1
		};
		int[] walking2 = new int[]
		                 {
			-1, 1
		};
		for (int j = 0; j < walking.Length; j++)
		{
			for (int h = 0; h < walking2.Length; h++)
			{
				TileSlot v = board.SlotAtPosition<TileSlot>(slot.X + walking[j], slot.Y + walking2[h]);
				if (v == null)
				{
					continue;
				}

				TileSlot neighbour1 = board.SlotAtPosition<TileSlot>(v.X + walking[j], slot.Y);
				if (neighbour1 == null)
				{
					continue;
				}

				TileSlot neighbour2 = board.SlotAtPosition<TileSlot>(v.X, slot.Y);

				if (ValidateTileSlots(slot, neighbour1, v, neighbour2, slots))
				{
					return true;
				}
			}
		}

		return false;
	}


	/// <summary>
	/// Recolors slot, slot+d and slot+3d, then swaps slot+3d with slot+2d to make three in a line.
	/// For example, slot (3,3) with d=(1,0) colors (3,3), (4,3) and (6,3) and swaps (6,3) with
	/// (5,3).
	/// </summary>
	bool CheckPattern5(TileSlot slot, List<TileSlot> slots, AppPuzzleBoard board)
	{
		for (int neighbourIndex = 0; neighbourIndex < slot.Neighbors.Count; neighbourIndex++)
		{
			TileSlot neighbour1 = (TileSlot)slot.Neighbors[neighbourIndex];
			int dx = neighbour1.X - slot.X;
			int dy = neighbour1.Y - slot.Y;

			TileSlot neighbour2 = board.SlotAtPosition<TileSlot>(neighbour1.X + 2 * dx, neighbour1.Y + 2 * dy);
			if (neighbour2 == null)
			{
				continue;
			}

			TileSlot v = board.SlotAtPosition<TileSlot>(neighbour1.X + dx, neighbour1.Y + dy);

			if (ValidateTileSlots(slot, neighbour1, neighbour2, v, slots))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Recolors slot+d and slot+2d together with slot, then checks the swap between slot and its
	/// neighbour at slot+d.
	/// </summary>
	bool CheckPattern6(TileSlot slot, List<TileSlot> slots, AppPuzzleBoard board)
	{
		for (int neighbourIndex = 0; neighbourIndex < slot.Neighbors.Count; neighbourIndex++)
		{
			TileSlot neighbour1 = (TileSlot)slot.Neighbors[neighbourIndex];
			int dx = neighbour1.X - slot.X;
			int dy = neighbour1.Y - slot.Y;

			TileSlot v = board.SlotAtPosition<TileSlot>(slot.X + dx, slot.Y + dy);
			if (v == null)
			{
				continue;
			}

			TileSlot neighbour2 = board.SlotAtPosition<TileSlot>(v.X + dx, v.Y + dy);
			if (neighbour2 == null)
			{
				continue;
			}
			if (ValidateTileSlots(v, neighbour2, slot, neighbour1, slots))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// The first three slots must be among the Colored candidates, and the last two must form a
	/// valid move. Colors are tried in the order built in _colorsToCheck. For each color, every
	/// differing tile among the three is replaced through AddTileAtSlot, and the color is rejected
	/// as soon as any of the slots forms an immediate match; the old tiles are then reassigned and
	/// the next color is tried. With an accepted color, the new tiles are set up and the replaced
	/// tiles destroyed. With no candidate colors the loop never runs, so it returns true without
	/// recoloring.
	/// </summary>
	bool ValidateTileSlots(TileSlot slot1, TileSlot slot2, TileSlot slot1ToSwap, TileSlot slot2ToSwap, List<TileSlot> slots)
	{
		AppPuzzleBoard board = (AppPuzzleBoard)AppBoardControllerObject.Board;

		_tilesToRemove.Clear();

		TileSlot[] allSlots = new TileSlot[]
		                      {
			slot1, slot2, slot1ToSwap
		};

		for (int i = 0; i < allSlots.Length; i++)
		{
			// Any slot outside the Colored candidates rules the pattern out before any tile is
			// touched.
			if (!slots.Contains(allSlots[i]))
			{
				return false;
			}
		}

		// ensure 2 slots are swappable
		if (!board.IsValidMove(new Belsavel.Puzzle.ITileSlot[] { slot1ToSwap, slot2ToSwap }))
		{
			return false;
		}

		// get the color counts
		MatchedTiles workingData = MatchedTiles.Registry.Fetch();

		_colorsToCheck.Clear();

		// find all the plausible colors
		for (int i = 0; i < allSlots.Length; i++)
		{
			// Colors already on the pattern come first, so fewer tiles need replacing when one of
			// them works.
			Tile.Color color = allSlots[i].TileObject.TileColor;
			if (!_colorsToAssign.Contains(color))
			{
				continue;
			}
			if (!_colorsToCheck.Contains(color))
			{
				_colorsToCheck.Add(color);
			}
		}

		for (int i = 0; i < _colorsToAssign.Count; i++)
		{
			if(!_colorsToCheck.Contains(_colorsToAssign[i]))
			{
				_colorsToCheck.Add(_colorsToAssign[i]);
			}
		}

		// It ends true only when some color leaves all three slots without an immediate match.
		bool generatesMatch = true;

		// for each possible color...
		for (int color = 0; color < _colorsToCheck.Count; color++)
		{
			_tilesToRemove.Clear();
			generatesMatch = true;

			Tile.Color colorToTry = _colorsToCheck[color];

			for (int i = 0; i < allSlots.Length; i++)
			{
				TileSlot slot = allSlots[i];
				Tile tile = slot.TileObject;
				if (tile.TileColor != colorToTry)
				{
					// place the right tiles
					var data = new TilePrimaryPropertyColoredMessage();
					data.color = colorToTry;

					AppTileMessage newTileData = new AppTileMessage();
					newTileData.primary.SetProperty(TilePrimaryPropertyType.Colored, data);

					board.AddTileAtSlot(slot, newTileData);

					// record the tiles to change back
					_tilesToRemove.Add(slot, tile);
				}

				// The check runs after each slot's recolor, so a match formed by the first one or
				// two recolored tiles already rejects the color.
				board.MatchFinder.FindMatchForTileSlot(slot, workingData);
				if (workingData.TileSlots.Count > 0)
				{
					// if matches exist...
					// put back originals
					foreach (KeyValuePair<TileSlot, Tile> kvp in _tilesToRemove)
					{
						kvp.Value.AssignSlot(kvp.Key);
					}

					generatesMatch = false;
					break;
				}
			}

			if (generatesMatch)
			{
				break;
			}
		}

		if (!generatesMatch)
		{
			return false;
		}

		// we're committed to making this match
		foreach (KeyValuePair<TileSlot, Tile> kvp in _tilesToRemove)
		{
			// The new tile now in the slot is placed at the slot's world position before the
			// replaced tile's GameObject is destroyed.
			TileSlot slot = kvp.Key;
			slot.TileObject.SetupTileObject(board.WorldPositionFromGamePosition(slot.X, slot.Y), slot, true);
			GameObject.Destroy(_tilesToRemove[kvp.Key].tileBehaviour.gameObject);
		}

		return true;
	}

	/// <summary>
	/// The first phase counts the popup time down and reshuffles once, on the first frame after the
	/// countdown goes negative. From the next frame on, it prunes settled tiles and moves to
	/// Matching once none is still Shuffling.
	/// </summary>
	public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
	{
		if (!_hasProcessedReshuffle)
		{
			// Starting from 1 with 0.25 s frames, the value goes 0.75, 0.5, 0.25, 0 and then
			// -0.25, so the reshuffle runs on the sixth frame.
			if (_noMatchesDisplayTime >= 0)
			{
				_noMatchesDisplayTime -= Time.deltaTime;
			}
			else if (!_hasProcessedReshuffle)
			{
				Singleton<Belsavel.Audio.AudioController>.Instance.PlaySFX(SFX_BOARD_SHUFFLE, 1, 0);

				ReshuffleBoard();
				_hasProcessedReshuffle = true;
			}
			return;
		}

		// The walk goes backwards so RemoveAt does not skip elements.
		for(int i = _tilesToShuffle.Count - 1; i >= 0; i--)
		{
			Tile tile = _tilesToShuffle[i];
			if(tile.TileState == Tile.State.Shuffling)
			{
				continue;
			}
			_tilesToShuffle.RemoveAt(i);
		}

		if (_tilesToShuffle.Count == 0)
		{
			StateMachineUtils.TransitionToState(animator, AppBoardStateMatching.stateName);
		}
	}

	/// <summary>
	/// The signature shared by the six CheckPattern methods stored in _PatternsToCheck.
	/// </summary>
	private delegate bool PatternCheck(TileSlot slot, List<TileSlot> slots, AppPuzzleBoard board);
}
}

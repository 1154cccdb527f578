/*
 * Serializable container for one level's board state. AppBoardController creates a new instance in
 * Awake and in SetupForLevel and reads and writes its public fields directly. bossTargets and
 * bossObstacleTypes are kept aligned by index by the boss-toss code, and boardAnimations and
 * tilesMarkedForDestruction are emptied when the controller is disabled.
 */
using System;
using System.Collections.Generic;

using Belsavel.Levels;
using Belsavel.Puzzle;

namespace Belsavel.Game {
	[Serializable]
	public class AppBoardLevelState {
		public MatchedTiles suggestedMatch;
		public TileSlot slot1Swapped;
		public TileSlot slot2Swapped;
		public ISpecialSwap specialSwap;
		public List<MatchedTiles> matchedTiles = new List<MatchedTiles>();
		public List<ITileSlot> bossTargets = new List<ITileSlot>();
		public List<IBossTossDescriptor> bossObstacleTypes = new List<IBossTossDescriptor>();
		public BoardAnimationList boardAnimations = new BoardAnimationList();
		public HashSet<TileSlot> entrances = new HashSet<TileSlot>();
		public HashSet<Tile> tilesMarkedForDestruction = new HashSet<Tile>();
		public DropIngredientType lastCollectedDropIngredientType;
		public int numPiecesDroppedSinceLastIngredient;
		public int numMovesSinceLastBossObstacleAddition;
		public int maxDamagePerProperty;
		public bool ignorePostSettleActions;
		public int timesReshuffled;
		public int consecutiveMatches;
		public int consecutiveBigWordMatches;
		public List<int> allItemsUsed = new List<int>();
		public int movesMadeAtWin;
		public int movesLeftAtWin;
		public List<int> allPaidItemsUsed = new List<int>();
		public bool removedSpreadableThisTurn;
		public bool removedSpreadablePlusThisTurn;
		public bool hasActivatedConveyorBelts;
		public bool initializeOnce;

		/// <summary>
		/// The drop counter starts at 3 rather than 0; this value is what
		/// ShouldAddDropIngredientTile receives on a fresh level.
		/// </summary>
		public AppBoardLevelState() {
			numPiecesDroppedSinceLastIngredient = 3;
		}
	}
}

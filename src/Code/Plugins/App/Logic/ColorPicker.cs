/*
 * Chooses which tiles go on a puzzle board by weighted random draws from per-level probability
 * tables. Setup must run first, since it builds the falling and filling tables and keeps the
 * splitter limits the other methods read. FillBoard places splitters and ordinary tiles in empty
 * slots while steering away from ready-made matches, then swaps tiles in until the level's minimum
 * move count is met. NextFallingAppTileMessage serves tiles dropping in during play and throttles
 * splitters against those already on the board. Every draw uses one static Random, which
 * SetupWithSeed replaces to make draws repeatable.
 */
using System;
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Core.Protobuf;
using Belsavel.Puzzle;
using Belsavel.Puzzle.Animation;
using Belsavel.Levels;
using Belsavel.Unity.Utils;
using Belsavel.StaticData;


namespace Belsavel.Game {
	public class ColorPicker : ITilePicker{

		static System.Random  _random = new System.Random();
		public Dictionary<AppTileMessage, float> fallingProbabilities;
		public Dictionary<AppTileMessage, float> fillingProbabilities;
		const int PERIOD_BETWEEN_SPLITTER_DROPS = 3;
		/// <summary>
		/// Cycles 0, 1, 2 on each falling draw while splitter limits are set; a splitter is forced
		/// only when it reads 0, so at most once every three draws.
		/// </summary>
		int lastDroppedSplitter = 0;

		SplitterAttributeMessage splitterAttributes;

		public void Setup(ILevelDataMessage levelData){
			fallingProbabilities = new Dictionary<AppTileMessage, float> ();
			fillingProbabilities = new Dictionary<AppTileMessage, float>();
			AppLevelDataMessage appLevelData = (AppLevelDataMessage)levelData;

			splitterAttributes = appLevelData.appLevel.splitterAttributes;

			AppTileMessage g = null;
			// Each key is copied twice so the two tables hold separate objects: a splitter gets
			// fallSize hitpoints in one and fillSize in the other. Entries with zero probability
			// stay out of a table.
			foreach(KeyValuePair<AppTileMessage, TileAttributeMessage> attributes in appLevelData.appLevel.tileAttributes.data){
				TileAttributeMessage tileAttributes = attributes.Value;
				g = new AppTileMessage (attributes.Key);
				if ( g.primary.type == TilePrimaryPropertyType.Splitter ){
					g.primary.splitter.hitpoints = splitterAttributes.fallSize;
				}
				if ( tileAttributes.fallProbability > 0 ){
					fallingProbabilities.Add (g, tileAttributes.fallProbability);
				}
				g = new AppTileMessage (attributes.Key);
				if ( g.primary.type == TilePrimaryPropertyType.Splitter ){
					g.primary.splitter.hitpoints = splitterAttributes.fillSize;
				}
				if ( tileAttributes.fillProbability > 0 ){
					fillingProbabilities.Add (g, tileAttributes.fillProbability);
				}
			}
		}
		public void FillBoard(List<ITileSlot> tileSlotsToFill, ILevelDataMessage levelData, IPuzzleBoard board){
			FillBoardWithMatches (tileSlotsToFill, board);
			AppLevelDataMessage appLevelData = (AppLevelDataMessage)levelData;
			// Clamped to at least 1, so a configured 0 still demands one available move.
			int minMatches = System.Math.Max (appLevelData.appLevel.minMatches, 1);

			if (board.MatchFinder.MoveCount() < minMatches) {
				AddMatches (tileSlotsToFill, minMatches, board);
			}
		}


		public void SetupWithSeed(int seed){
			_random = new System.Random (seed);
		}

		public AppTileMessage NextFallingAppTileMessage(Belsavel.Puzzle.PuzzleBoard board){
			AppTileMessage tileMessage = null;
			// Non-qualified tiles when selecting the next message.
			HashSet<TilePrimaryPropertyType> excludedTiles = new HashSet<TilePrimaryPropertyType>();

			// Limits apply only when a min or max is set. Example: max 10, 8 potential pieces on
			// board and fallSize 3 give 11 > 10, so splitters are excluded from this draw.
			if (splitterAttributes.minPotentialPieces > 0 || splitterAttributes.maxPotentialPieces > 0 ) {
				int potentialSplitterPiecesOnBoard = TilePrimaryPropertySplitter.GetPotentialSplittersOnBoard (board);
				if (splitterAttributes.maxPotentialPieces != 0 && potentialSplitterPiecesOnBoard + splitterAttributes.fallSize > splitterAttributes.maxPotentialPieces) {
					excludedTiles.Add (TilePrimaryPropertyType.Splitter);
				} else if (splitterAttributes.minPotentialPieces != 0 && potentialSplitterPiecesOnBoard < splitterAttributes.minPotentialPieces) {
					if (lastDroppedSplitter == 0) {
						tileMessage = new AppTileMessage ();
						tileMessage.primary.SetProperty (TilePrimaryPropertyType.Splitter, new TilePrimaryPropertySplitterMessage (splitterAttributes.fallSize));
					} else {
						excludedTiles.Add (TilePrimaryPropertyType.Splitter);
					}
				}
				lastDroppedSplitter = (lastDroppedSplitter + 1) % PERIOD_BETWEEN_SPLITTER_DROPS;
			}

			if (tileMessage == null) {
				tileMessage = NextAppTileMessage (fallingProbabilities, excludedTiles) as AppTileMessage;
			}
			return tileMessage;
		}

		public AppTileMessage NextAppTileMessage(Dictionary<AppTileMessage, float> probabilities, HashSet<TilePrimaryPropertyType> excludedTiles = null){
			float totalProbability = 0.0f;
			foreach (KeyValuePair<AppTileMessage, float> element  in probabilities) {
				if (excludedTiles != null && excludedTiles.Contains(element.Key.primary.type)) continue;
				totalProbability += element.Value;
			}
			// Roulette pick: rand lies in [0, total) and the first tile whose running sum exceeds
			// it wins. Example: weights A 1, B 3 give total 4; rand 2.5 passes A at 1 and stops at
			// B at 4. Null when the table is empty or every entry is excluded.
			double rand = _random.NextDouble () * totalProbability;

			float accumulatedProbability = 0.0f;
			foreach (KeyValuePair<AppTileMessage, float> element  in probabilities) {
				if (element.Value <= 0.0f) continue;
				if (excludedTiles != null && excludedTiles.Contains(element.Key.primary.type)) continue;
				accumulatedProbability = accumulatedProbability + element.Value;
				if (rand < accumulatedProbability) {
					return element.Key;
				}
			}
			return null;
		}
		private void FillBoardWithMatches (List<ITileSlot> tileSlotsToFill, IPuzzleBoard board)
		{
			// Each attempt starts by clearing every target slot; after the last attempt the slots
			// keep whatever it placed.
			int tryBoardCount = 100;
			bool success = true;
			MatchedTiles result = MatchedTiles.Registry.Fetch ();
			for (int boardAttemptsCount = 0; boardAttemptsCount < tryBoardCount; boardAttemptsCount++) {
				success = true;
				MatchedTiles.Registry.Reset	();
				foreach (TileSlot tileSlot in tileSlotsToFill) {
					tileSlot.TileObject = null;
				}

				List<ITileSlot> shuffledList = new List<ITileSlot> (tileSlotsToFill);
				int tempInt = 0;
				int toFillCount = splitterAttributes.fillCount;
				// Partial Fisher–Yates shuffle: each pick is replaced by the last unpicked entry,
				// so each slot is considered at most once. The loop ends after fillCount splitters
				// or when slots run out.
				while (toFillCount > 0 && tempInt < shuffledList.Count) {
					int r = _random.Next (0, shuffledList.Count - tempInt);
					TileSlot tileSlot = shuffledList [r] as TileSlot;
					shuffledList [r] = shuffledList [shuffledList.Count - 1 - tempInt];
					tempInt++;
					if (!tileSlot.CanBeTargetedBySplitter ()) {
						continue;

					}
					AppTileMessage tileMessage = new AppTileMessage ();
					tileMessage.primary.SetProperty (TilePrimaryPropertyType.Splitter, new TilePrimaryPropertySplitterMessage (splitterAttributes.fillSize));
					board.AddTileAtSlot (tileSlot, tileMessage);
					toFillCount--;
				}



				foreach (TileSlot tileSlot in tileSlotsToFill) {
					if (tileSlot.TileObject != null) {
						continue;
					}
					var localFillingProbabilities = new Dictionary<AppTileMessage, float> (fillingProbabilities);
					bool triedToMatch = false;
					AppTileMessage notWorkingAppTileMessage = null;

					// Draws from a shrinking copy of the table. A tile with neither a match nor a
					// potential match is kept at once, one that matches is discarded, and one with
					// only potential matches is remembered as a fallback and discarded.
					while (localFillingProbabilities.Count > 0) {
						AppTileMessage testAppTileMessage = NextAppTileMessage (localFillingProbabilities);
						board.AddTileAtSlot (tileSlot, testAppTileMessage);
						board.MatchFinder.FindMatchForTileSlot (tileSlot, result);
						if (result.TileSlots.Count > 0) {
							localFillingProbabilities.Remove (testAppTileMessage);
						} else {
							int countPotentialMatches = board.MatchFinder.CountPotentialMatchesForTileSlot (tileSlot);
							if (countPotentialMatches > 0) {
								notWorkingAppTileMessage = testAppTileMessage;
								localFillingProbabilities.Remove (testAppTileMessage);
							} else {
								triedToMatch = true;
								break;
							}
						}
					}
					// Candidates ran out: use the fallback if there is one, otherwise this attempt
					// fails and the board is refilled from scratch.
					if (!triedToMatch) {
						if (notWorkingAppTileMessage != null) {
							board.AddTileAtSlot (tileSlot, notWorkingAppTileMessage);
						} else {
							success = false;
							break;
						}
					}
				}

				if (success) {
					break;
				}
			}
		}
		private void AddMatches(List<ITileSlot> tileSlotsToFill, int minMatches, IPuzzleBoard board){
			MatchedTiles result = MatchedTiles.Registry.Fetch ();
			foreach (TileSlot tileSlot in tileSlotsToFill) {
				// A tile that completes a match is rejected by handing the slot back to the
				// previous tile; the first tile that gives a potential match without a match
				// stays.
				foreach( AppTileMessage testAppTileMessage in fillingProbabilities.Keys ){
					Tile oldTile = tileSlot.TileObject;
					board.AddTileAtSlot (tileSlot, testAppTileMessage );
					board.MatchFinder.FindMatchForTileSlot (tileSlot, result);
					if (result.TileSlots.Count > 0) {
						if (oldTile != null) {
							oldTile.AssignSlot (tileSlot); 
						}
					} else {
						int countPotentialMatches = board.MatchFinder.CountPotentialMatchesForTileSlot (tileSlot);
						if (countPotentialMatches > 0) {
							break;
						}
					}
				}
				// Stops once the board offers enough moves; otherwise goes on to the next slot.
				if(board.MatchFinder.MoveCount () >= minMatches){
					return;
				}
			}

		}

	}
}

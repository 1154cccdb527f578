/*
 * Extends the puzzle board with level-specific state: conveyor belts keyed by belt type, chain
 * locks keyed by tile color and then by region, and chain properties grouped by region.
 * SetupForLevel initializes every slot, clears leftover belts, locks and maps, then hands the
 * level data to the tile picker and the board initializer. When a tile is removed, every lock of
 * that tile's color is decremented, and after a delay any lock at zero is destroyed. A region left
 * with no lock of any color loses its chains, and chain directions are recomputed over the
 * remaining region map. Boss targeting draws from the board's Random, which SetupWithSeed reseeds
 * together with the color picker.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belsavel.Audio;
using Belsavel.Core;
using Belsavel.Levels;
using Belsavel.Puzzle;
using UnityEngine;

namespace Belsavel.Game
{
	public class AppPuzzleBoard : PuzzleBoard
	{
		public Dictionary<ConveyorBeltType, ConveyorBelt> conveyorBelts = new Dictionary<ConveyorBeltType, ConveyorBelt>();
		/// <summary>
		/// Outer key is the tile color a lock counts and inner key is its region, so each color
		/// holds at most one lock per region; a duplicate pair makes Add throw in SetupChainLocks.
		/// </summary>
		public Dictionary<Tile.Color, Dictionary<int, ChainLock>> colorToChainLocksMap = new Dictionary<Tile.Color, Dictionary<int, ChainLock>>();
		/// <summary>
		/// A chain listing several regions sits in several of these sets at once.
		/// </summary>
		public Dictionary<int, HashSet<TileSlotPropertyChain>> regionToChainMap = new Dictionary<int, HashSet<TileSlotPropertyChain>>();
		/// <summary>
		/// Source for boss target picks; SetupWithSeed replaces it so that picks repeat for a given
		/// seed.
		/// </summary>
		public System.Random random = new System.Random();

		//List of locks that are pending removal but still on the board (for animation)
		private HashSet<ChainLock> _locksPendingRemoval = new HashSet<ChainLock>();
		
		/// <summary>
		/// levelData must be an AppLevelDataMessage, because its goal's level type is read for
		/// every slot. Slots are initialized before CleanUp, and the picker is set up before the
		/// board initializer runs.
		/// </summary>
		public override void SetupForLevel(ILevelDataMessage levelData)
		{
			TileSlot slot;
			for (int i = 0, xLen = Slots.GetLength(0); i < xLen; i++)
			{
				for (int j = 0, yLen = Slots.GetLength(1); j < yLen; j++)
				{
					slot = (TileSlot)Slots[i, j];
					slot.LevelType = (levelData as AppLevelDataMessage).appLevel.goal.levelType;
					slot.Initialize();
				}
			}
			
			CleanUp();

			if (TilePicker != null)
			{
				TilePicker.Setup(levelData);
			}
			BoardInitializer.SetupBoard(levelData, this);
		}

		/// <summary>
		/// Unity calls this when the component is disabled or destroyed, so belts and lock objects
		/// are released then as well.
		/// </summary>
		private void OnDisable()
		{
			CleanUp();
		}

		/// <summary>
		/// Each belt is cleared before the belt map is emptied, and every lock object still in the
		/// color map is destroyed. Null entries are skipped, which also covers objects Unity has
		/// already destroyed. All three maps and the pending-removal set end up empty.
		/// </summary>
		private void CleanUp()
		{
			foreach (ConveyorBelt belt in conveyorBelts.Values)
			{
				belt.Clear();
			}
			conveyorBelts.Clear();
			
			foreach (KeyValuePair<Tile.Color, Dictionary<int, ChainLock>> pair in colorToChainLocksMap)
			{
				foreach (ChainLock _lock in pair.Value.Values)
				{
					if (_lock != null)
					{
						GameObject.Destroy(_lock.gameObject);
					}
				}
			}
			colorToChainLocksMap.Clear();
			regionToChainMap.Clear();
			_locksPendingRemoval.Clear();
		}
		
		/// <summary>
		/// TilePicker must be a ColorPicker or the cast throws; both generators get the same seed.
		/// </summary>
		public void SetupWithSeed(int seed)
		{
			random = new System.Random(seed);
			
			ColorPicker cp = (ColorPicker)TilePicker;
			cp.SetupWithSeed(seed);
		}
		
		public TileSlot SlotAtTouchPosition(Vector2 position)
		{
			// The position passed to SlotAtPosition subtracts the board's world offset. Y is
			// negated and raised by Height, so grid rows grow downward as world y falls.
			Vector3 wp = Camera.main.ScreenToWorldPoint(new Vector3(position.x, position.y, 0));
			return SlotAtPosition<TileSlot>(wp.x - PuzzleBoard._worldOffset.x + 0.5f, -wp.y + PuzzleBoard._worldOffset.y + Height + 0.5f);
		}
		
		/// <summary>
		/// Returns null when no slot qualifies. Example: with three candidates, random.Next(0, 3)
		/// yields 0, 1 or 2, and each candidate is equally likely.
		/// </summary>
		public TileSlot SlotForBossTargeting(List<ITileSlot> existingBossTargetSlots, HashSet<TileSlot> entrances, IBossTossDescriptor bossToss)
		{
			List<TileSlot> targetSlots = new List<TileSlot>();
			
			SlotWithTileEnumerator<TileSlot> enumerator = this.SlotWithTileEnumerator<TileSlot>();
			while(enumerator.MoveNext()) {
				var slot = enumerator.Current;
				if (existingBossTargetSlots.Contains(slot))
					continue;
				if (!SlotIsValidBossTarget(slot, entrances, bossToss))
					continue;
				
				targetSlots.Add(slot);
			}

			if (targetSlots.Count == 0)
				return null;
			
			return targetSlots.ElementAt(random.Next(0, targetSlots.Count));
		}
		
		/// <summary>
		/// A slot qualifies only if it has a tile, is not flagged NoBossToss, and every slot
		/// property allows boss targeting. Its tile's primary property must stack with the tossed
		/// slot property. A NoSplitter slot may not receive a splitter, and entrance slots are
		/// rejected.
		/// </summary>
		public bool SlotIsValidBossTarget(TileSlot slot, HashSet<TileSlot> entrances, IBossTossDescriptor bossToss)
		{
			//Must have a tile here
			if (!slot.HasTile())
				return false;
			
			//These types should never be valid for boss xfer.
			if (slot.NoBossToss)
				return false;
			
			//Boss xfer should be excluded from conveyor belts. 
			//This isn't duplicating the switch statement in TileSlot.CalculateProperties, because there are 
			//properties we want to exclude, vs ensure validity in CalculateProperties.
			foreach (TileSlotProperty property in slot.properties.Values)
			{
				if (!property.CanBeTargetedByBoss())
					return false;
			}
			
			
			if (slot.TileObject.PrimaryProperty != null)
			{
				TileSlotPropertyType type = TileSlotPropertyType.None;
				
				// This is an exact type comparison, so a subclass of the descriptor does not
				// match. For any other toss the type stays None, and the stack check is made
				// against None.
				if (bossToss.GetType() == typeof(BossTossDescriptorTileSlotProperty))
				{
					BossTossDescriptorTileSlotProperty descriptor = bossToss as BossTossDescriptorTileSlotProperty;
					type = descriptor.PropertyType();
				}
				
				if (!slot.TileObject.PrimaryProperty.CanBeStackedWithSlotProperty(type))
					return false;
			}
			
			//Exclude splitters
			if (slot.NoSplitter && bossToss.GetType() == typeof(BossTossDescriptorTilePrimaryProperty))
			{
				BossTossDescriptorTilePrimaryProperty descriptor = bossToss as BossTossDescriptorTilePrimaryProperty;
				if (descriptor.PropertyType() == TilePrimaryPropertyType.Splitter)
				{
				    return false;
				}
			}
				
			if (entrances.Contains(slot))
				return false;
			
			return true;
		}
		
		public void SetupConveyorBelts(AppLevelMessage appLevel)
		{
			foreach (ConveyorBeltMessage beltMessage in appLevel.conveyorBelts)
			{
				ConveyorBelt belt = new ConveyorBelt();
				
				ConveyorBeltSectionMessage first = beltMessage.sections[0];
				ConveyorBeltSectionMessage last = beltMessage.sections[beltMessage.sections.Count - 1];
				
				bool closedLoop = false;
				// A belt counts as a closed loop only with more than two sections whose last
				// section is adjacent to its first. The count test keeps two adjacent sections
				// from being read as a loop.
				if (beltMessage.sections.Count > 2 && TileSlot.AreAdjacent(first.x, first.y, last.x, last.y))
				{
					closedLoop = true;
				}
				
				for (int i = 0; i < beltMessage.sections.Count; i++)
				{
					ConveyorBeltSectionMessage sectionMessage = beltMessage.sections[i];
					
					ConveyorBeltSection section = ConveyorBeltSection.MakeSection(sectionMessage, beltMessage.conveyorBeltType, WorldPositionFromGamePosition(sectionMessage.x, sectionMessage.y));
					
					//Only the end sections of an open belt get conditional sprite setup here.

					bool disableExit, disableEntry;
					if (closedLoop)
					{
						disableExit = false;
						disableEntry = false;
					}
					else
					{
						// On an open belt, both end sections disable their exit and only the first
						// also disables its entry. Example with 4 sections: section 0 disables
						// both, section 3 only its exit, and sections 1 and 2 neither.
						disableExit = i == 0 || i == (beltMessage.sections.Count - 1);
						disableEntry = i == 0;
					}

					section.SetupGameObjects(disableExit, disableEntry);

					belt.sections.Add(section);
				}
				
				// Two belts of the same type make Add throw, and each belt message needs at least
				// one section because sections[0] is read.
				conveyorBelts.Add(beltMessage.conveyorBeltType, belt);
			}
		}
		
		/// <summary>
		/// Stamps the slot's coordinates onto each chain so that RemoveLock can find its slot
		/// later. Because the sets ignore repeats, calling this again adds no duplicate entries.
		/// </summary>
		public void SetupChains(bool updateDirections)
		{
			TileSlot _slot;
			int i, xLen = Slots.GetLength(0);
			int j, yLen = Slots.GetLength(1);
			
			for (i = 0; i < xLen; i++)
			{
				for (j = 0; j < yLen; j++)
				{
					_slot = (TileSlot)Slots[i, j];
					
					if (!_slot.properties.ContainsKey(TileSlotPropertyType.Chain))
					{
						continue;
					}
					
					//Add this chain's slot to the regionToChainMap
					TileSlotPropertyChain chain = _slot.Property<TileSlotPropertyChain>(TileSlotPropertyType.Chain);
					chain.x = _slot.X;
					chain.y = _slot.Y;

					foreach (int region in chain.message.regions)
					{
						AddToRegionChains(region, chain);
					}
				}
			}
			
			//We only set directions for chains that exist at the beginning of the level, because
			//chain directions are determined when a level is set up rather than when a player changes them.
			if (updateDirections)
			{
				UpdateDirections();
			}
		}

		/// <summary>
		/// Every chain recomputes its directions against the whole region map, so the result
		/// depends on what the map holds at call time.
		/// </summary>
		private void UpdateDirections()
		{
			foreach (KeyValuePair<int, HashSet<TileSlotPropertyChain>> pair in regionToChainMap)
			{
				foreach (TileSlotPropertyChain chain in pair.Value)
				{
					chain.UpdateDirections(regionToChainMap);
				}
			}
		}

		public void AddToRegionChains(int region, TileSlotPropertyChain chain)
		{
			HashSet<TileSlotPropertyChain> regionChains;
			regionToChainMap.TryGetValue(region, out regionChains);
			if (regionChains == null)
			{
				regionChains = new HashSet<TileSlotPropertyChain>();
				regionToChainMap.Add(region, regionChains);
			}
			regionChains.Add(chain);
		}

		/// <summary>
		/// Each lock's object is created at its grid position before it is filed.
		/// </summary>
		public void SetupChainLocks(AppLevelMessage appLevel)
		{
			foreach (ChainLockMessage chainLockMessage in appLevel.chainLocks)
			{
				ChainLock chainLock = ChainLock.MakeLock(chainLockMessage, WorldPositionFromGamePosition(chainLockMessage.x, chainLockMessage.y));

				Dictionary<int, ChainLock> locksForColor;
				colorToChainLocksMap.TryGetValue(chainLockMessage.color, out locksForColor);
				if (locksForColor == null)
				{
					locksForColor = new Dictionary<int, ChainLock>();
					colorToChainLocksMap.Add(chainLockMessage.color, locksForColor);
				}
				locksForColor.Add(chainLockMessage.region, chainLock);
			}
		}

		/// <summary>
		/// Every lock of the removed tile's color is decremented, not just one. Locks whose count
		/// is no longer above zero are queued once, and their regions go to a coroutine that
		/// removes them after the same delay. Example: red locks at counts 1 and 3 drop to 0 and 2
		/// after a red tile is removed, so only the first region is queued.
		/// </summary>
		public void UpdateLocksForRemovedTile(Tile removedTile, float delay)
		{
			if (removedTile == null)
			{
				return;
			}
	
			Dictionary<int, ChainLock> locksForColor;
			colorToChainLocksMap.TryGetValue(removedTile.TileColor, out locksForColor);
			if (locksForColor == null)
			{
				return;
			}

			List<int> regionsToRemoveForColor = new List<int>();
			
			//Update the counts to reflect one less tile and 
			//ensure the lock will get removed when the count reaches 0
			foreach (KeyValuePair<int, ChainLock> lockPair in locksForColor)
			{
				int region = lockPair.Key;
				ChainLock chainLock = lockPair.Value;
				
				chainLock.UpdateCount(chainLock.message.count - 1, delay);
				
				if (chainLock.message.count > 0)
				{
					continue;
				}
				
				//Don't remove the same lock twice
				if (_locksPendingRemoval.Contains(chainLock))
				{
					continue;
				}

				_locksPendingRemoval.Add(chainLock);
				regionsToRemoveForColor.Add(region);
			}
			
			// The coroutine starts even when nothing was queued; in that case RemoveLock has no
			// regions to process and changes nothing.
			StartCoroutine(RemoveLockAfterDelay(delay, regionsToRemoveForColor, locksForColor));
		}

		private IEnumerator RemoveLockAfterDelay(float delay, List<int> regionsToRemoveForColor, Dictionary<int, ChainLock> lockDictionaryForColor)
		{
			yield return new WaitForSeconds(delay);

			RemoveLock(regionsToRemoveForColor, lockDictionaryForColor);
		}

		/// <summary>
		/// Queued locks are removed first, with an emptied color dictionary dropped. Then each of
		/// their regions is checked across all colors. A region with no lock left is deleted from
		/// every chain's region list. Chains for which ShouldBeRemoved holds lose their slot
		/// property, and the region leaves regionToChainMap. The chain-break sound plays for each
		/// such region whether or not it had chains.
		/// </summary>
		private void RemoveLock(List<int> regionsToRemoveForColor, Dictionary<int, ChainLock> lockDictionaryForColor)
		{
			//Remove locks
			foreach (int region in regionsToRemoveForColor)
			{
				ChainLock chainLock = lockDictionaryForColor[region];
				RemoveLock(chainLock, true);
			}

			bool updateDirections = false;
			
			//Remove chains for regions that have no more locks
			foreach (int region in regionsToRemoveForColor)
			{
				bool regionHasNoLocks = true;

				//Check if any color has a lock for this region
				foreach (KeyValuePair<Tile.Color, Dictionary<int, ChainLock>> colorToLockPair in colorToChainLocksMap)
				{
					if (colorToLockPair.Value.ContainsKey(region))
					{
						regionHasNoLocks = false;
						break;
					}
				}
				
				if (!regionHasNoLocks) continue;
				
				HashSet<TileSlotPropertyChain> chainsForRegion;
				regionToChainMap.TryGetValue(region, out chainsForRegion);

				//Always remove the region no matter how many chains are assigned
				if (chainsForRegion != null)
				{
					foreach (TileSlotPropertyChain chain in chainsForRegion)
					{
						if (chain.message != null && chain.message.regions != null)
						{
							chain.message.regions.Remove(region);
						}
						if (!chain.ShouldBeRemoved())
						{
							continue;
						}

						updateDirections = true;

						//TileSlot should never be null, but that shouldn't stop us from updating the directions
						//(otherwise we wind up with a crash the second time through, removing the same chain for
						//the same region).
						TileSlot _slot = SlotAtPosition<TileSlot>(chain.x, chain.y);
						if (_slot != null)
						{
							_slot.RemoveProperty(TileSlotPropertyType.Chain, null, 0f);
						}
					}
					// The region entry is dropped even when some of its chains survive.
					regionToChainMap.Remove(region);
				}

				//Sfx - chain breaking
				AudioController.Instance.PlaySFXNoOverlap("sfx_chain_break.wav", 10, 1f);
			}
			
			//Only update directions if a chain was removed
			if (updateDirections)
			{
				// Directions are recomputed once, after all regions are handled, rather than once
				// per removed chain.
				UpdateDirections();
			}
		}

		/// <summary>
		/// The lock's color entry must exist or the indexer throws. The lock is taken out of both
		/// its region map and the pending set. The break animation is spawned on the lock's slot,
		/// and the lock object is destroyed.
		/// </summary>
		public void RemoveLock(ChainLock lockToRemove, bool removeEmptyColorDictionary)
		{
			Dictionary<int, ChainLock> lockDict = colorToChainLocksMap[lockToRemove.message.color];
			lockDict.Remove(lockToRemove.message.region);
			_locksPendingRemoval.Remove(lockToRemove);

			if (removeEmptyColorDictionary && lockDict.Count == 0)
			{
				colorToChainLocksMap.Remove(lockToRemove.message.color);
			}
				
			//Instantiate lock breaking animation
			TileSlot slot = SlotAtPosition<TileSlot>(lockToRemove.message.x, lockToRemove.message.y);
			string prefab = AssetRegistry.Instance.GetAssetName("CHAIN_BREAK_LOCK");
			PrefabLoader.InstantiateOnObject(slot.gameObject, prefab, null);
			GameObject.Destroy(lockToRemove.gameObject);
		
			AudioController.Instance.PlaySFXNoOverlap("sfx_lock_break.wav", 10, 1f);
		}
		
		/// <summary>
		/// A neighbor is added only if it lies outside the match, the matched slot affects it, and
		/// the neighbor accepts adjacent-match effects.
		/// </summary>
		public void AddAdjacentTilesToMatch(MatchedTiles match)
		{
			TileSlot ts;
			foreach (ITileSlot o in match.TileSlots)
			{
				ts = (TileSlot)o;
				foreach (TileSlot adjacentSlot in ts.Neighbors)
				{
					if (match.TileSlots.Contains(adjacentSlot))
						continue;
					
					if (!ts.AffectsAdjacentMatch(adjacentSlot))
						continue;
					
					if (!adjacentSlot.AffectedByAdjacentMatch())
						continue;
					
					match.adjacentMatchSlots.Add(adjacentSlot);
				}
			}
		}
	}
}

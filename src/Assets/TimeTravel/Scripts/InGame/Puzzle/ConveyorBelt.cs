/*
 * Holds an ordered loop of conveyor sections on the board and shifts their tiles one section
 * forward. StartMoving plans every move from the current board before applying any of them, and
 * IsMoving reports whether the moved tiles are still animating. CanAddSlot, Truncate and Clear
 * maintain the section list, with CanAddSlot keeping it to a chain of adjacent slots without
 * repeats.
 */
using System.Collections.Generic;
using Belsavel.Core;

namespace Belsavel.Game 
{
    public class ConveyorBelt 
    {
        public List<ConveyorBeltSection> sections = new List<ConveyorBeltSection>();
        /// <summary>
        /// Tiles moved by the last StartMoving; IsMoving empties this once all of them are idle.
        /// </summary>
        private List<Tile> movingTiles = new List<Tile>();

        public void StartMoving(AppPuzzleBoard board)
        {
            // Keys are destination slots. Building the whole map before assigning anything keeps
            // every move based on the board as it was before the shift, and Dictionary.Add throws
            // if two sections share a next slot.
            Dictionary<TileSlot, Tile> slotTileMap = new Dictionary<TileSlot, Tile>();
            for(int i = 0; i < sections.Count; i++)
            {
                var section = sections[i];
                var slot = board.SlotAtPosition<TileSlot>(section.message.x, section.message.y);

                // The last section wraps to the first, so with 4 sections index 3 feeds index 0.
                int nextIndex = (i + 1) % sections.Count;
                var nextSection = sections[nextIndex];
                var nextSlot = board.SlotAtPosition<TileSlot>(nextSection.message.x, nextSection.message.y);

                if(!slot.HasTile())
                {
                    slotTileMap.Add(nextSlot, null);
                    continue;
                }

                // The tile leaving the last section is first placed one cell beside the first
                // section, on the side set by its direction; Up, for example, puts it at y + 1.
                // Its move then starts next to the first slot rather than from its old position.
                if(nextIndex == 0)
                {
                    var targetLocation = slot.TileObject.tileBehaviour.transform.position;
                    switch(sections[0].message.direction)
                    {
                        case ConveyorBeltDirection.Up:
                            targetLocation = board.WorldPositionFromGamePosition(sections[0].message.x, sections[0].message.y + 1);
                            break;
                        case ConveyorBeltDirection.Down:
                            targetLocation = board.WorldPositionFromGamePosition(sections[0].message.x, sections[0].message.y - 1);
                            break;
                        case ConveyorBeltDirection.Left:
                            targetLocation = board.WorldPositionFromGamePosition(sections[0].message.x + 1, sections[0].message.y);
                            break;
                        case ConveyorBeltDirection.Right:
                            targetLocation = board.WorldPositionFromGamePosition(sections[0].message.x - 1, sections[0].message.y);
                            break;
                        default:
                            break;

                    }
                    slot.TileObject.tileBehaviour.transform.position = targetLocation;
                }

                slotTileMap.Add(nextSlot, slot.TileObject);
            }

            foreach(var entry in slotTileMap)
            {
                // An empty source leaves its destination slot without a tile.
                if(entry.Value == null)
                {
                    entry.Key.TileObject = null;
                }
                else
                {
                    entry.Value.AssignSlot(entry.Key);
                    entry.Value.TileState = Tile.State.ConveyorBelt;
                    movingTiles.Add(entry.Value);
                }
            }

            Singleton<Belsavel.Audio.AudioController>.Instance.PlaySFXNoOverlap("sfx_conveyorbelt_move_piece.wav", 10, .4f);
        }

        public bool IsMoving()
        {
            // Returns true while any moved tile is not idle; the first call that finds all of them
            // idle clears the list.
            for(int i = 0; i < movingTiles.Count; i++)
            {
                var tile = movingTiles[i];
                if(!tile.IsIdle())
                {
                    return true;
                }
            }
            movingTiles.Clear();
            return false;
        }

        public bool CanAddSlot(TileSlot slot)
        {
            // The first section may be any slot; later ones must be adjacent to the last section
            // and not already in the belt.
            if(sections.Count > 0)
            {
                var lastSection = sections.GetLast();
                if(!TileSlot.AreAdjacent(slot.X, slot.Y, lastSection.message.x, lastSection.message.y))
                {
                    return false;
                }
            }

            if(ContainsSlot(slot))
            {
                return false;
            }

            return true;
        }
		
		public bool ContainsSlot(TileSlot slot)
        {
			foreach(var section in sections)
			{
				if(section.message.x == slot.X && section.message.y == slot.Y)
				{
					return true;
				}
			}

			return false;
		}
		
		public void Clear()
		{
		    foreach(var section in sections)
		    {
				// Null entries are skipped, and the list is emptied either way.
				if (section == null)
				{
					continue;
				}
			
				UnityEngine.Object.Destroy(section.gameObject);
		    }
		    
		    sections.Clear();
		}

        /// <summary>
        /// Keeps sections 0 to newEndIndex, which must be a valid index. With 5 sections and
        /// newEndIndex 2, sections 3 and 4 are destroyed, and section 2 gets section 1 as its root.
        /// It also gets section 0 as its end if it is adjacent to section 0.
        /// </summary>
        public void Truncate(int newEndIndex)
        {
            for(int i = newEndIndex + 1; i < sections.Count; i++)
            {
                UnityEngine.Object.Destroy(sections[i].gameObject);
            }

            ConveyorBeltSection newRoot = null;
            ConveyorBeltSection newEnd = null;

            if(newEndIndex >= 1)
            {
                newRoot = sections[newEndIndex - 1];
            }

            if(newEndIndex >= 2)
            {
                if(TileSlot.AreAdjacent(sections[newEndIndex].message.x, sections[newEndIndex].message.y, sections[0].message.x, sections[0].message.y))
                {
                    newEnd = sections[0];
                }
            }

            sections[newEndIndex].UpdateWithAdjacentSections(newRoot, newEnd);
            sections.RemoveRange(newEndIndex + 1, sections.Count - newEndIndex - 1);
        }
	}
}

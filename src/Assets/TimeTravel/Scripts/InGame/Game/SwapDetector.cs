/*
 * Turns touch events on the puzzle board into a pair of slots to swap. A touch selects its first
 * slot only if some neighbour forms a move that both the board and the game controller accept.
 * Dragging then picks a neighbour from the drag angle: short drags only nudge the two tiles toward
 * each other as a preview, while a long enough drag returns the pair. Lifting the touch clears the
 * selection and sends nudged tiles back.
 */
using System;
using Belsavel.Core;
using Belsavel.InputHandling;
using Belsavel.Puzzle;
using UnityEngine;

namespace Belsavel.Game
{
	public class SwapDetector
	{
		public TileSlot firstTileSlotTouched;
		const float SLIGHT_MOVE = 0.2f;
		private TileSlot _attractedNeighbor;
	   	private Vector2 _touchBeganPosition;
		private float _tileSwapDistanceThreshold;
		private float _sideAngle;
	
		public SwapDetector(float tileSwapDistanceThreshold, float sideAngle)
		{
			_tileSwapDistanceThreshold = tileSwapDistanceThreshold;
			_sideAngle = sideAngle;
		}
		
		/// <summary>
		/// Returns null until a swap is decided; the returned pair is the selected slot followed by
		/// the target slot.
		/// </summary>
		public TileSlot[] SwappedTileSlots(IPuzzleBoard board, TouchInput.TouchEventData eventData, TouchPhase phase)
		{
			AppPuzzleBoard appPuzzleBoard = (AppPuzzleBoard) board;
			// With no touch active, the selection is cleared and nudged tiles are restored,
			// whatever the phase.
			if (!TouchInput.IsTouching)
			{
				if (firstTileSlotTouched != null && firstTileSlotTouched.TileObject != null)
				{
					firstTileSlotTouched.TileObject.StopSelectionParticle();
					RestoreSlot(firstTileSlotTouched);
					
					if(_attractedNeighbor != null)
					{
					    RestoreSlot(_attractedNeighbor);
					    _attractedNeighbor = null;
					}
					
				}
				firstTileSlotTouched = null;
				return null;
			}
			
		    Vector2 position = eventData.TouchPosition;
		    switch(phase)
		    {
		        case TouchPhase.Began:
		            HoverSlotAt(position, appPuzzleBoard);
		            break;
		        case TouchPhase.Moved:
					if (firstTileSlotTouched == null)
					{
						HoverSlotAt(position, appPuzzleBoard);
						if (firstTileSlotTouched == null)
						{
				            return null;
						}
					}
					
					
		            TileSlot slotTouched = appPuzzleBoard.SlotAtTouchPosition(position);
		            // Direction logic runs when the finger is still on the selected slot or over a
		            // slot more than one step away. An adjacent slot, or no slot at all, skips it
		            // and becomes the target directly.
		            if (slotTouched == firstTileSlotTouched || slotTouched != null && 
		                Math.Abs(slotTouched.X - firstTileSlotTouched.X) + Math.Abs(slotTouched.Y - firstTileSlotTouched.Y) > 1)
		            {
		                // This is the drag angle in degrees from the touch start, between -180 and
		                // 180. Each direction owns a window of _sideAngle on both sides, so with
		                // _sideAngle 45 an angle of 30 gives xOffset 1. Angles outside every
		                // window leave both offsets at 0.
		                double angleInDegrees = (Mathf.Atan2(position.y - _touchBeganPosition.y, position.x - _touchBeganPosition.x)) * 180.0f / 3.1415926535897931;
		                int xOffset = 0;
		                int yOffset = 0;
		        
		                if(angleInDegrees >= -_sideAngle && angleInDegrees < _sideAngle)
		                {
		                    xOffset = 1;
		                }
		                else if(angleInDegrees >= 90 - _sideAngle && angleInDegrees < 90 + _sideAngle)
		                {
		                    yOffset = -1;
		                }
		                else if(angleInDegrees >= -90 - _sideAngle && angleInDegrees < -90 + _sideAngle)
		                {
		                    yOffset = 1;
		                }
		                else if(Math.Abs(angleInDegrees) >= 180 - _sideAngle && Math.Abs(angleInDegrees) < 180 + _sideAngle)
		                {
		                    xOffset = -1;
		                }
		                
		                // With both offsets at 0, this looks up the selected slot's own position.
		                var destSlot = board.SlotAtPosition<TileSlot>(firstTileSlotTouched.X + xOffset, firstTileSlotTouched.Y + yOffset);
		                
		                if(MovedEnoughToSwap(position))
		                {
		                    slotTouched = destSlot;
		                }
		                else
		                {
		                    // Preview path: the drag is too short to swap, so only a valid move
		                    // gets nudged.
		                    TileSlot newAttractedNeighbor = null;
		                    if(firstTileSlotTouched.TileObject != null && destSlot != null)
		                    {
		                        TileSlot[] potentialMove = new TileSlot[]{firstTileSlotTouched, destSlot};
		                        // An invalid move returns at once, before the earlier attracted
		                        // neighbour is compared below.
		                        if (!board.IsValidMove(potentialMove))
							    {
							        return null;
							    }
							    
							    if (!Singleton<AppGameController>.Instance.ValidMove(potentialMove))
								{
							        return null;
							    }
		                        
		                        float distance = Vector2.Distance(position, _touchBeganPosition);
		                        if(distance > 0.001f)
		                        {
		                            SlightlyMoveTileOnSlot(firstTileSlotTouched, destSlot);
		                            SlightlyMoveTileOnSlot(destSlot, firstTileSlotTouched);
		                            newAttractedNeighbor = destSlot;
		                        }
		                    }
		                    
		                    // A different neighbour, or none, means the old one is sent back to
		                    // its slot position.
		                    if(_attractedNeighbor != null && _attractedNeighbor != newAttractedNeighbor)
		                    {
		                        RestoreSlot(_attractedNeighbor);
		                    }
		                    
		                    _attractedNeighbor = newAttractedNeighbor;
		        
		                    return null;
		                }
		            }
		            
		            if(_attractedNeighbor != null)
		            {
		                RestoreSlot(_attractedNeighbor);
		                _attractedNeighbor = null;
		            }
		            
		            return new TileSlot[] { firstTileSlotTouched, slotTouched };
		    }
		    return null;		
		}
		
		void HoverSlotAt(Vector2 position, AppPuzzleBoard appPuzzleBoard)
		{
	        TileSlot slot = appPuzzleBoard.SlotAtTouchPosition(position);
	        if (slot != null && SlotHasValidMove(slot, appPuzzleBoard))
			{
				firstTileSlotTouched = slot;
				_touchBeganPosition = position;
			    if (firstTileSlotTouched != null && firstTileSlotTouched.TileObject != null)
				{
					firstTileSlotTouched.TileObject.PlaySelectionParticle();
				}
			}
		}
		
		private bool SlotHasValidMove(TileSlot slot, IPuzzleBoard board)
		{
		    // One array is reused, with only its second element changed for each neighbour.
		    TileSlot[] move = new TileSlot[]{slot, null};
		    for (int i = 0; i < slot.Neighbors.Count; i++)
		    {
		        TileSlot neighbor = (TileSlot)slot.Neighbors[i];
		        move[1] = neighbor;
		        if(board.IsValidMove(move) && Singleton<AppGameController>.Instance.ValidMove(move))
		        {
		            return true;
		        }
	        }
		    return false;
		}
		
		void SlightlyMoveTileOnSlot(TileSlot slot, TileSlot destSlot)
		{
		    var start = slot.WorldPosition();
		    var end = destSlot.WorldPosition();
		    slot.TileObject.TileState = Tile.State.Touched;
		    // Places the tile 80% of the way from its own slot and 20% toward the other, with z at
		    // 0; x 0 toward x 1 gives 0.2.
		    slot.TileObject.destination = new Vector3(start.x * 0.8f + end.x * SLIGHT_MOVE, start.y * 0.8f + end.y * SLIGHT_MOVE);
		}
		
		void RestoreSlot(TileSlot slot)
		{
		    // Only tiles still in the Touched state are sent back, and their state itself is left
		    // unchanged.
		    if(slot.TileObject.TileState == Tile.State.Touched)
		    {
		    	slot.TileObject.destination = slot.WorldPosition();
		    }
		}
		
		private bool MovedEnoughToSwap(Vector2 p)
	   	{
		    float dist = Vector2.Distance(p, _touchBeganPosition);
		    float dx = Mathf.Abs(p.x - _touchBeganPosition.x);
		    float dy = Mathf.Abs(p.y - _touchBeganPosition.y);
		    // This is the angle of the absolute offsets measured from vertical, from 0 to 90
		    // degrees. Past the distance threshold, a drag counts only within 15 degrees of
		    // vertical or horizontal, so a diagonal drag never swaps.
		    double angle = Math.Atan2(dx, dy) * 180.0f / 3.1415926535897931;
		    
		    if (dist > _tileSwapDistanceThreshold)
		    {
		        if(angle < 15)
		        {
		            return true;
		        }
		        if(angle > 75)
		        {
		            return true;
		        }
		    }
		    return false;
	   	}
	   	
	    public void Reset()
	    {
			firstTileSlotTouched = null;
	    }
	}
}

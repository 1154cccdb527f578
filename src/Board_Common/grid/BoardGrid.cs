/*
 * Keeps a sparse grid of slots keyed by integer position that covers a bounding rect, and records
 * which object sits in which slots. SetupWithBoundingRects rebuilds every slot and clears all
 * placements, then marks the listed rects as valid. ExpandWithBoundingRect grows the bounds to
 * their union with a new rect. It adds only the slots that are missing, so existing slots keep
 * their state. Placement calls work out an object's footprint from its grid position and size. The
 * slot-to-object links and the per-object slot lists are kept in step so that an object can later
 * be removed or moved.
 */
using System.Collections.Generic;
using Belsavel.Core;
using UnityEngine;
using System;
using System.Linq;

namespace Belsavel.CellBoard
{
public class BoardGrid: IGrid
{
	public Belsavel.Core.IntRect boardBounds;

	/// <summary>
	/// The events start with empty handlers so Invoke can be called without a null check.
	/// </summary>
	public event Action OnWillConstructGrid = () => {};
	public event Action OnDidConstructGrid = () => {};
	public event Action OnWillDestroyGrid = () => {};
	public event Action OnDidDestoryGrid = () => {};

	public float SlotSize { get { return 1.0f; } }

	/// <summary>
	/// Starts as a NullGridSlotView and is replaced by SetParent; every GridSlot is handed this
	/// view when it is created.
	/// </summary>
	private IGridSlotView _gridSlotView;
	/// <summary>
	/// Sparse map from (x, z) to slot; positions outside the bounds have no entry, which
	/// GetSlotAtPosition reports as null.
	/// </summary>
	private Dictionary<IntVector2, GridSlot> _gridSlots;
	/// <summary>
	/// Remembers the exact slots each object was given, so removal clears those slots even if the
	/// object's position has changed since.
	/// </summary>
	private Dictionary<IGridObject, List<IGridSlot>> _objectsOnGrid;

	public static string kGridLayerName = "Grid";

	public BoardGrid ()
	{
		_gridSlotView = new NullGridSlotView ();
	}

	public void SetParent (Transform parent)
	{
		// GetComponentInChildren returns null when no child has an IGridSlotView, which makes
		// SetupWithBoundingRects stop right after storing the bounds.
		_gridSlotView = parent.GetComponentInChildren<IGridSlotView> ();
	}

	/// <summary>
	/// Every validRect must lie inside boundingRect, because MakeSlotsValid indexes the dictionary
	/// directly and a missing key throws.
	/// </summary>
	public void SetupWithBoundingRects (IntRect boundingRect, List<IntRect> validRects)
	{
		boardBounds = boundingRect;

		if (_gridSlotView == null)
			return;

		if (!_gridSlotView.IsEmpty ()) { // Cleanup any existing grid slot.
			OnWillDestroyGrid.Invoke ();
			_gridSlotView.ClearSlots ();
			OnDidDestoryGrid.Invoke ();
		}

		OnWillConstructGrid.Invoke ();

		int width = boardBounds.width;
		int height = boardBounds.height;
		_gridSlotView.SetDimension (width, height);

		// Replacing the map forgets all earlier placements; objects must be placed again after a
		// rebuild.
		_objectsOnGrid = new Dictionary<IGridObject, List<IGridSlot>> ();
		_gridSlots = new Dictionary<IntVector2, GridSlot> (width * height);
		for (int x = boardBounds.xMin; x < boardBounds.xMax; ++x) {
			for (int z = boardBounds.yMin; z < boardBounds.yMax; ++z) {
				IntVector2 gridPosition = IntVector2.Of (x, z); // 1 world space unit = 1 grid unit.
				_gridSlots [gridPosition] = new GridSlot (x, z, _gridSlotView);
			}
		}

		for (int i = 0; i < validRects.Count; i++) {
			var validRect = validRects [i];
			MakeSlotsValid (validRect);
		}

		OnDidConstructGrid.Invoke ();
	}

	/// <summary>
	/// Only sets slots to valid; slots outside every listed rect keep the validity they were
	/// created with.
	/// </summary>
	private void MakeSlotsValid (IntRect validRect)
	{
		for (int x = validRect.xMin; x < validRect.xMax; ++x) {
			for (int z = validRect.yMin; z < validRect.yMax; ++z) {
				IntVector2 gridPosition = IntVector2.Of (x, z); // 1 world space unit = 1 grid unit.
				_gridSlots [gridPosition].IsValid = true;
			}
		}
	}

    /// <summary>
    /// Example: bounds (0,0,4,4) expanded with (4,0,2,4) gives union (0,0,6,4), adding the 8 slots
    /// with x 4 or 5 while the original 16 keep their occupants.
    /// </summary>
    public void ExpandWithBoundingRect(IntRect expansionBoundingRect)
    {
        int boundingRectMinX = Math.Min(boardBounds.xMin, expansionBoundingRect.xMin);
        int boundingRectMinY = Math.Min(boardBounds.yMin, expansionBoundingRect.yMin);
        int boundingRectMaxX = Math.Max(boardBounds.xMax, expansionBoundingRect.xMax);
        int boundingRectMaxY = Math.Max(boardBounds.yMax, expansionBoundingRect.yMax);

        IntRect newBoundingRect = new IntRect(boundingRectMinX, boundingRectMinY, boundingRectMaxX-boundingRectMinX, boundingRectMaxY-boundingRectMinY);

        // If the expansion lies inside the current bounds, no slots are added, but its area is
        // still marked valid below.
        if (!newBoundingRect.Equals(boardBounds))
        {
            int width = newBoundingRect.width;
            int height = newBoundingRect.height;
            _gridSlotView.SetDimension(width, height);

            for (int x = boundingRectMinX; x < boundingRectMaxX; ++x)
            {
                for (int z = boundingRectMinY; z < boundingRectMaxY; ++z)
                {
                    IntVector2 gridPosition = IntVector2.Of(x, z);
                    
                    if (_gridSlots.ContainsKey (gridPosition)) continue;
                    
                    _gridSlots[gridPosition] = new GridSlot(x, z, _gridSlotView);
                }
            }

            boardBounds = newBoundingRect;
        }

        MakeSlotsValid(expansionBoundingRect);
    }



    public void ObjectPlacedOnGrid (IGridObject gridObject)
	{
		// Releasing the old footprint first means a moved object does not keep holding the slots
		// it left.
		ObjectRemovedFromGrid (gridObject);
		var currentSlots = GetSlotsOccupiedByObject (gridObject);
		_objectsOnGrid [gridObject] = currentSlots;

		for (int i=0; i<currentSlots.Count; ++i) {
			currentSlots [i].ObjectInSlot = gridObject;
		}
	}

	public void ObjectRemovedFromGrid (IGridObject gridObject)
	{
		if (_objectsOnGrid.ContainsKey (gridObject)) {
			var currentSlots = _objectsOnGrid [gridObject];
			for (int i=0; i<currentSlots.Count; ++i) {
				// Another object may have been placed over this slot since, so only links still
				// pointing at this object are cleared.
				if (currentSlots [i].ObjectInSlot == gridObject)
					currentSlots [i].ObjectInSlot = null;
			}
			_objectsOnGrid.Remove (gridObject);
		}
	}

    public Vector3 GetObjectPositionInGrid (IGridObject gridObject)
	{
		// Uses only the origin slot; if that position has no slot the result is the world origin.
		var slot = GetSlotAtPosition (gridObject.GridPosition);
		if (slot == null)
		{
			return Vector3.zero;
		}
		else
		{
			return slot.TransformPosition;
		}
    }

	public IGridSlot GetSlotAtPosition (IntVector2 gridPosition)
	{
		if (_gridSlots.ContainsKey (gridPosition)) {
			return _gridSlots [gridPosition];
		} else {
			return null;
		}
	}

	/// <summary>
	/// Example: an object at (2,3) with size (2,2) covers (2,3), (2,4), (3,3) and (3,4); positions
	/// with no slot are skipped, so the list can be shorter than the area.
	/// </summary>
	public List<IGridSlot> GetSlotsOccupiedByObject (IGridObject gridObject)
	{
		List<IGridSlot> occupiedSlots = new List<IGridSlot> ();

		// Calculate occupied slots
		IntVector2 slotPosition = IntVector2.Of (gridObject.GridPosition.x, gridObject.GridPosition.y);
		for (int x=0; x<gridObject.Size.x; ++x) {
			// Resets z to the object's starting row at the top of each column, while x carries
			// over from the step at the end of the previous column.
			slotPosition = IntVector2.Of (slotPosition.x, gridObject.GridPosition.y);
			for (int z=0; z<gridObject.Size.y; ++z) {
				var gridSlot = GetSlotAtPosition (slotPosition);
				occupiedSlots.AddIfNotNull (gridSlot);
				slotPosition = slotPosition + IntVector2.Of (0, 1);
			}
			slotPosition = slotPosition + IntVector2.Of (1, 0);
		}
		return occupiedSlots;
	}
}
}

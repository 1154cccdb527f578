/*
 * Shows an object's footprint on a grid, tinting the covered slots green when the grid accepts the
 * placement and red when it does not. It remembers which slots it lit, so the next update can
 * clear any slots the object no longer covers.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belsavel.CellBoard
{
public class GridHighlight
{
	public GridHighlight (IGrid grid)
	{
		_grid = grid;
		_highlightedSlots = new HashSet<IGridSlot> ();
	}

	public void ClearAllHighlights ()
	{
		foreach (IGridSlot slot in _highlightedSlots) {
			UnhighlightSlot (slot);
		}
		_highlightedSlots.Clear ();
	}

	public void HighlightGridSlot (IGridObject gridObject)
	{
		// The footprint comes from the grid, so slots outside the grid are never highlighted.
		List<IGridSlot> validSlots = _grid.GetSlotsOccupiedByObject (gridObject);
		bool isPlacementValid = _grid.IsObjectPlacementValid (gridObject);

		// Highlight-specific information
		var newHighlightedSlots = new HashSet<IGridSlot> (_highlightedSlots);
		_highlightedSlots.Clear ();

		Color placementColor = Color.green;
		if (!isPlacementValid) {
			placementColor = Color.red;
		}

		foreach (IGridSlot slot in validSlots) {
			HighlightSlot (slot, placementColor);
			newHighlightedSlots.Remove (slot);
		}

		foreach (IGridSlot slot in newHighlightedSlots) {
			UnhighlightSlot (slot);
		}
	}

	private void HighlightSlot (IGridSlot slot, Color color)
	{
		_highlightedSlots.Add (slot);
		slot.Highlight (color);
	}

	private void UnhighlightSlot (IGridSlot slot)
	{
		slot.Unhighlight ();
	}

	#region Private Members

	private HashSet<IGridSlot> _highlightedSlots;
	private IGrid _grid;

	#endregion
}
}

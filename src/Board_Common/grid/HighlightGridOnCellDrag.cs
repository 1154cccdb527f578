/*
 * Drives a GridHighlight from the global cell events while this component is alive. Drag, rotate
 * and enter-edit events redraw the footprint. Leaving edit mode or removing a cell clears it.
 * SetGrid must be called before any of these events fires, because the highlight is null until
 * then.
 */
using UnityEngine;

namespace Belsavel.CellBoard
{
public class HighlightGridOnCellDrag : MonoBehaviour
{

	// MonoBehaviour Functions
	void Awake ()
	{
		// Subscribing in Awake and unsubscribing in OnDestroy keeps the static event lists from
		// holding a destroyed component.
		AttachEvents ();
	}

	void OnDestroy ()
	{
		DetachEvents ();
	}

	// Public Functions
	public void SetGrid(IGrid grid)
	{
		this._gridHighlight = new GridHighlight(grid);
	}

	// Private Functions
	protected virtual void AttachEvents ()
	{
		CellEventManager.OnCellDragUpdated += HandleDragUpdated;
		CellEventManager.OnCellRotated += HandleRotationUpdated;
		CellEventManager.OnDidEnterCellEditMode += HandleOnDidEnterEditMode;
		CellEventManager.OnDidLeaveCellEditMode += HandleOnDidLeaveEditMode;
		CellEventManager.OnCellRemoved += HandleOnCellRemoved;
	}

	protected virtual void DetachEvents ()
	{
		CellEventManager.OnCellDragUpdated -= HandleDragUpdated;
		CellEventManager.OnCellRotated -= HandleRotationUpdated;
		CellEventManager.OnDidEnterCellEditMode -= HandleOnDidEnterEditMode;
		CellEventManager.OnDidLeaveCellEditMode -= HandleOnDidLeaveEditMode;
		CellEventManager.OnCellRemoved -= HandleOnCellRemoved;
	}

	private void HandleRotationUpdated (IGridObject gridObject, Quaternion rotation)
	{
		_gridHighlight.HighlightGridSlot (gridObject);
	}

	private void HandleDragUpdated (IGridObject gridObject, Vector3 position)
	{
		_gridHighlight.HighlightGridSlot (gridObject);
	}

	void HandleOnCellRemoved (IEditableGridItem gridItem)
	{
		_gridHighlight.ClearAllHighlights ();
	}

	public void HandleOnDidEnterEditMode (IGridObject gridObject)
	{
		_gridHighlight.HighlightGridSlot (gridObject);
	}

	public void HandleOnDidLeaveEditMode (IGridObject gridObject)
	{
		_gridHighlight.ClearAllHighlights ();
	}

	#region Private Members

	private GridHighlight _gridHighlight;

	#endregion
}
}

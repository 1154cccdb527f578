/*
 * Highlights wall decorations on one of two wall grids, chosen by the object's wall orientation.
 * Each grid has its own GridHighlight. Every drag, rotate or enter-edit event lights the footprint
 * on the matching grid and clears the other, so only one wall shows a highlight at a time. Leaving
 * edit mode clears both grids. Handlers are attached in Awake and detached in OnDestroy.
 */
using UnityEngine;
using Belsavel.Core;

namespace Belsavel.CellBoard
{
/// <summary>
/// RequireComponent makes Unity add a WallDecoGrid, so the lookup in Awake finds one.
/// </summary>
[RequireComponent (typeof (WallDecoGrid))]
public class HighlightGridOnWallDecoDrag : MonoBehaviour
{
	private GridHighlight _gridHighlightX;
	private GridHighlight _gridHighlightZ;

	void Awake ()
	{
		var wallDecoGrid = this.GetRequiredComponent<WallDecoGrid> ();
		_gridHighlightX = new GridHighlight (wallDecoGrid.XGrid);
		_gridHighlightZ = new GridHighlight (wallDecoGrid.ZGrid);

		AttachEvents ();
	}

	void OnDestroy ()
	{
		DetachEvents ();
	}

	void AttachEvents ()
	{
		WallDecoEventManager.OnWallDecoDragUpdated += HandleDragUpdated;
		WallDecoEventManager.OnWallDecoRotated += HandleRotationUpdated;
		WallDecoEventManager.OnDidEnterWallDecoEditMode += HandleOnDidEnterEditMode;
		WallDecoEventManager.OnDidLeaveWallDecoEditMode += HandleOnDidLeaveEditMode;
	}

	void DetachEvents ()
	{
		WallDecoEventManager.OnWallDecoDragUpdated -= HandleDragUpdated;
		WallDecoEventManager.OnWallDecoRotated -= HandleRotationUpdated;
		WallDecoEventManager.OnDidEnterWallDecoEditMode -= HandleOnDidEnterEditMode;
		WallDecoEventManager.OnDidLeaveWallDecoEditMode -= HandleOnDidLeaveEditMode;
	}

	public void HandleRotationUpdated (IGridObject gridObject, Quaternion rotation)
	{
		HighlightGridSlot (gridObject);
	}

	public void HandleDragUpdated (IGridObject gridObject, Vector3 position)
	{
		HighlightGridSlot (gridObject);
	}

	public void HandleOnDidEnterEditMode (IGridObject gridObject)
	{
		HighlightGridSlot (gridObject);
	}

	public void HandleOnDidLeaveEditMode (IGridObject gridObject)
	{
		_gridHighlightX.ClearAllHighlights ();
		_gridHighlightZ.ClearAllHighlights ();
	}

	void HighlightGridSlot (IGridObject gridObject)
	{
		WallOrientation wallOrientation = WallDecoGrid.GetWallOrientation (gridObject);
		// Any orientation other than X is treated as the Z wall.
		if (wallOrientation == WallOrientation.X) {
			_gridHighlightX.HighlightGridSlot (gridObject);
			_gridHighlightZ.ClearAllHighlights ();
		} else {
			_gridHighlightZ.HighlightGridSlot (gridObject);
			_gridHighlightX.ClearAllHighlights ();
		}
	}
}
}

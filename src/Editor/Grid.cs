/*
 * Builds a rectangular board of slot GameObjects under a parent transform and tracks which slots
 * each placed object covers. SetParent has to be called before SetupWithBoundingRects, because
 * setup creates the view as a child of the stored parent. Setup destroys any earlier view, raises
 * its will/did events around destruction and construction, and fills a 2D slot array indexed by
 * grid x and z. Placement records an object's slots in a dictionary and marks each slot with that
 * object, and removal clears those marks. Position queries turn grid coordinates into slot world
 * positions and clamp to the bounds when an object lies outside them.
 */
using System;
using System.Collections.Generic;
using Belsavel.Core;
using UnityEngine;

namespace Belsavel.CellBoard
{
public class Grid : IGrid
{
	/// <summary>
	/// Set by setup and replaced by expansion; its min and max set which slots are created and
	/// where positions are clamped.
	/// </summary>
	public Belsavel.Core.IntRect bounds;
	
	/// <summary>
	/// Starting with empty handlers lets Invoke run even when nothing has subscribed.
	/// </summary>
	public event Action OnWillConstructGrid = () => {};
	public event Action OnDidConstructGrid = () => {};
	public event Action OnWillDestroyGrid = () => {};
	public event Action OnDidDestoryGrid = () => {};

	public float SlotSize { get { return 1.0f; } }
	/// <summary>
	/// Width is the first dimension of the slot array, and zero before any setup.
	/// </summary>
	public int NumSlotsX { 
		get { 
			if (_slots == null) return 0;
			return _slots.GetLength(0);
		} 
	}
	public int NumSlotsZ { 
		get { 
			if (_slots == null) return 0;
			return _slots.GetLength(1);
		} 
	}

	[SerializeField]
	private GameObject _view;
	private string _name = "Grid";
	private SimpleGridSlot[,] _slots;
	/// <summary>
	/// Keeps the slots each object was last marked in, so that removal clears exactly those slots.
	/// </summary>
	private Dictionary<IGridObject, List<IGridSlot>> _objectsOnGrid;
	private Transform _parent; // GameObject we're the child of

	public Grid ()
	{}

	public Grid (string name)
	{
		_name = name;
	}
	
	/// <summary>
	/// An existing view is reparented at once, and the parent is also stored for the next setup.
	/// </summary>
	public void SetParent (Transform parent)
	{
		if (_view != null) {
			_view.transform.parent = parent;
		}
		this._parent = parent;
	}
	
	public void SetupWithBoundingRects (IntRect boundingRect, List<IntRect> validRects)
	{
		bounds = boundingRect;

		if (_view != null) { // remove and destroy any existing grid slots.
			OnWillDestroyGrid.Invoke ();
			GameObject.Destroy (_view);
			OnDidDestoryGrid.Invoke ();
		}

		OnWillConstructGrid.Invoke ();
		// The view sits slightly above y=0.
		this._view = _parent.AddChild (_name, new Vector3(0, 0.02f, 0));

		// The array is sized to the max corner so slots are indexed by absolute grid coordinates;
		// bounds from (2,2) to (5,4) give a 5x4 array whose cells below the min stay null. Earlier
		// placements are forgotten here.
		_slots = new SimpleGridSlot[bounds.xMax, bounds.yMax];
		_objectsOnGrid = new Dictionary<IGridObject, List<IGridSlot>> ();
		for (int z = bounds.min.y; z < bounds.yMax; ++z) {
			for (int x = bounds.min.x; x < bounds.xMax; ++x) {
				Vector3 gridPosition = new Vector3 (x, 0, z); // 1 world space unit = 1 grid unit.
				GameObject gridSlot = _view.transform.AddChild (string.Format ("GridSlot x:{0} z:{1}", gridPosition.z, gridPosition.x), gridPosition);
				_slots[x, z] = gridSlot.AddComponent<SimpleGridSlot>();
			}
		}

		OnDidConstructGrid.Invoke ();
	}

	public void ExpandWithBoundingRect(IntRect rect)
	{
		var newGridSize = rect.x; // new grid width
		var newGridSizeZ = rect.y; // new grid height

		// Each dimension grows by the rect's x and y, so a 4x3 grid with rect.x=2 and rect.y=1
		// gives a 6x4 array.
		SimpleGridSlot[,] newSlots = new SimpleGridSlot[NumSlotsX + newGridSize, NumSlotsZ + newGridSizeZ]; 
		for (int z = bounds.min.y; z < newGridSizeZ; ++z) { //assuming new grid first slot in both direction will be minimum. 
			for (int x = bounds.min.x; x < newGridSize; ++x) {
				// Cells inside the old dimensions keep their existing slot objects, and only the
				// other cells get new GameObjects.
				if (x < NumSlotsX && z < NumSlotsZ) { // Copy reference to existing slots to our new slot
					newSlots [x, z] = _slots [x, z];
				} else { // For new slots
					Vector3 gridPosition = new Vector3 (x, 0, z); // 1 world space unit = 1 grid unit.
					GameObject gridSlot = _view.transform.AddChild (string.Format ("GridSlot x:{0} z:{1}", gridPosition.z, gridPosition.x), gridPosition);
					newSlots [x, z] = gridSlot.AddComponent<SimpleGridSlot> ();
				}
			}
		}

		_slots = newSlots;
		bounds = rect;
	}

	public void ObjectPlacedOnGrid (IGridObject gridObject)
	{
		// Clearing the previous placement first means a moved object leaves no stale marks in its
		// old slots.
		ObjectRemovedFromGrid (gridObject);
		// Off-grid cells are left out, so an object that hangs partly over the edge only marks the
		// slots that exist.
		List<IGridSlot> currentSlots = GetSlotsOccupiedByObject (gridObject);
		_objectsOnGrid [gridObject] = currentSlots;

		foreach (IGridSlot gridSlot in currentSlots) {
			gridSlot.ObjectInSlot = gridObject;
		}
	}

	public void ObjectRemovedFromGrid (IGridObject gridObject)
	{
		// Objects that were never placed are ignored.
		if (_objectsOnGrid.ContainsKey (gridObject)) {
			var currentSlots = _objectsOnGrid [gridObject];
			foreach(IGridSlot gridSlot in currentSlots){
				gridSlot.ObjectInSlot = null;
			}
			_objectsOnGrid.Remove (gridObject);
		}
	}

	public Vector3 GetObjectPositionInGrid (IGridObject gridObject)
	{
		var slot = GetSlotAtPosition (gridObject.GridPosition);
		if (slot == null) { // If the first slot doesn't exist, it's likely being expanded. Use closest position. 
			return GetClosestPositionInGrid (gridObject);
		 } else {
			return slot.TransformPosition;
		}
	}

	private Vector3 GetClosestPositionInGrid (IGridObject gridObject)
	{
		// Max is exclusive, so one is subtracted; with x bounds 0 to 5, an x of 7 clamps to 4.
		int minX = bounds.xMin;
		int maxX = bounds.xMax - 1;
		int minY = bounds.yMin;
		int maxY = bounds.yMax - 1;
		int x = gridObject.GridPosition.x.Clamp (minX, maxX);
		int y = gridObject.GridPosition.y.Clamp (minY, maxY);

		var slot = GetSlotAtPosition(IntVector2.Of(x,y));
		if (slot == null) {
			// The clamped cell can still hold no slot, and then the origin is returned.
			return Vector3.zero;
		} else {
			return slot.TransformPosition;
		}
	}

	/// <summary>
	/// Returns null outside the array's range, and can also return null inside it for cells that
	/// were never filled.
	/// </summary>
	public IGridSlot GetSlotAtPosition (IntVector2 gridPosition)
	{
		if (gridPosition.y < 0 || gridPosition.y >= NumSlotsZ) {
			return null;
		} else if (gridPosition.x < 0 || gridPosition.x >= NumSlotsX) {
			return null;
		}

		return _slots [gridPosition.x, gridPosition.y];
	}

	public List<IGridSlot> GetSlotsOccupiedByObject (IGridObject gridObject)
	{
		var occupiedSlots = new List<IGridSlot>();
		// Calculate occupied slots
		IntVector2 slotPosition = gridObject.GridPosition;
		// Covers Size.x by Size.y cells, offsetting GridPosition by x steps of IntVector2.Right
		// and z steps of IntVector2.Up.
		for (int x = 0; x < gridObject.Size.x; ++x) {
			for (int z = 0; z < gridObject.Size.y; ++z) {
				slotPosition = gridObject.GridPosition + (x * IntVector2.Right) + (z * IntVector2.Up);
				var gridSlot = GetSlotAtPosition(slotPosition);
				occupiedSlots.AddIfNotNull(gridSlot);
			}
		}
		return occupiedSlots;
	}
}
}

/*
 * Grid contract with events around construction and destruction, setup from a bounding rect plus
 * valid rects, later expansion, and tracking of the slots an object occupies. IGridExtensions
 * builds placement validity and adjacency on GetSlotsOccupiedByObject and GetSlotAtPosition.
 */
using System;
using System.Collections.Generic;
using Belsavel.Core;
using UnityEngine;

namespace Belsavel.CellBoard
{
	public interface IGrid
	{
		event Action OnWillConstructGrid;
		event Action OnDidConstructGrid;
		event Action OnWillDestroyGrid;
		event Action OnDidDestoryGrid;

		float SlotSize { get; }

		void SetParent(Transform parent);
		void SetupWithBoundingRects(IntRect boundingRect, List<IntRect> validRects);
		void ExpandWithBoundingRect(IntRect rect);

		void ObjectPlacedOnGrid(IGridObject gridObject);
		void ObjectRemovedFromGrid(IGridObject gridObject);

		Vector3 GetObjectPositionInGrid(IGridObject gridObject);
		IGridSlot GetSlotAtPosition(IntVector2 gridPosition);
		List<IGridSlot> GetSlotsOccupiedByObject(IGridObject gridObject);
	}
}

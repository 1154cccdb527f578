/*
 * Operations EditItemView uses to edit an item: rotate, store, sell, add, remove, placement
 * checks, and committing or resetting its position. Each of rotate, store and sell has a matching
 * Can check.
 */
using Belsavel.Core.MeshMerge;
using UnityEngine;

namespace Belsavel.CellBoard
{
	public interface IEditableItem
	{
		int ItemId { get; }
		Transform ObjectTransform { get; }
		MeshMergeController MeshMergeController { get; }

		bool CanRotateEditableItem();
		void RotateEditableItem();
		bool CanStoreEditableItem();
		bool StoreEditableItem();
		bool CanSellEditableItem();
		void SellEditableItem();

		bool AddItem();
		void RemoveItem();
		bool IsItemRemoved();
		bool IsPlacedInWorld();

		bool CommitPosition();
		void ResetPosition();
		bool IsItemPlacementValid();
	}
}

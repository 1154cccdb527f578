/*
 * Turns per-object drag, rotation, removal and edit-mode hooks into static events, so one
 * subscriber hears about every cell. Each private hook forwards this object's IEditableGridItem,
 * adding the world position or local rotation where relevant.
 */
using UnityEngine;
using Belsavel.InputHandling;

namespace Belsavel.CellBoard
{
	[RequireComponent (typeof(IGridObject))]
	public class CellEventManager : MonoBehaviour
	{
		public delegate void CellDragCallback (IEditableGridItem cell, Vector3 position);
		public delegate void CellRotateCallback(IEditableGridItem cell, Quaternion rotation);
		
		/// <summary>
		/// Every event starts with an empty handler, so raising one needs no null check even when
		/// nothing has subscribed.
		/// </summary>
		public static event CellDragCallback OnCellDragStarted = (cell, position) => {};
		public static event CellDragCallback OnCellDragUpdated = (cell, position) => {};
		public static event CellDragCallback OnCellDragEnded = (cell, position) => {};
		public static event CellRotateCallback OnCellRotated = (cell, rotation) => {};
		
		
		public static event System.Action<IEditableGridItem> OnCellRemoved = (cell) => {};
		public static event System.Action<IEditableGridItem> OnDidEnterCellEditMode = (cell) => {};
		public static event System.Action<IEditableGridItem> OnWillLeaveCellEditMode = (cell) => {};
		public static event System.Action<IEditableGridItem> OnDidLeaveCellEditMode = (cell) => {};
		
		private IEditableGridItem _editableGridItem = null;
		
		/// <summary>
		/// Looked up with GetComponent on first use and cached in the field afterwards.
		/// </summary>
		public IEditableGridItem EditableGridItem
		{
			get 
			{
				if (_editableGridItem == null)
					_editableGridItem = gameObject.GetComponent<IEditableGridItem>();
				
				return _editableGridItem;
			}
		}
				
		#region DraggableObjectHooks

		private void OnDragStarted (DraggableObject draggableObject)
		{
			// Drag events carry the dragged object's world position at the moment the hook runs.
			OnCellDragStarted(EditableGridItem, draggableObject.transform.position);
		}

		private void OnDragUpdated (DraggableObject draggableObject)
		{
			OnCellDragUpdated(EditableGridItem, draggableObject.transform.position);
		}

		private void OnDragEnded (DraggableObject draggableObject)
		{
			OnCellDragEnded(EditableGridItem, draggableObject.transform.position);
		}
		
		private void OnObjectRotated(RotatableObject rotatableObject)
		{
			// Rotation is reported as the local rotation, relative to the parent, not the world
			// rotation.
			OnCellRotated(EditableGridItem, rotatableObject.transform.localRotation);
		}
		
		#endregion DraggableObjectHooks
		
		private void CellRemoved ()
		{
			OnCellRemoved(EditableGridItem);
		}
		
		private void DidEnterCellEditMode()
		{
			OnDidEnterCellEditMode(EditableGridItem);
		}
		
		private void WillLeaveCellEditMode()
		{
			OnWillLeaveCellEditMode(EditableGridItem);
		}

		private void DidLeaveCellEditMode ()
		{
			OnDidLeaveCellEditMode(EditableGridItem);
		}
	}
}

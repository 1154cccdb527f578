/*
 * Forwards drag, rotation and edit-mode notifications for a wall decoration to static events, so
 * listeners need no reference to each object. Each handler passes along the IEditableGridItem
 * found on the same GameObject, with drags reporting the world position and rotation reporting the
 * local rotation.
 */
using UnityEngine;

using System;

using Belsavel.InputHandling;
using Belsavel.CellBoard;

namespace Belsavel.CellBoard
{
    public class WallDecoEventManager : MonoBehaviour {
        public delegate void WallDecoDragCallback(IEditableGridItem cell, Vector3 position);
        public delegate void WallDecoRotateCallback(IEditableGridItem cell, Quaternion rotation);
        
        public static event WallDecoDragCallback OnWallDecoDragStarted = delegate(IEditableGridItem cell, Vector3 position) { };
        public static event WallDecoDragCallback OnWallDecoDragUpdated = delegate(IEditableGridItem cell, Vector3 position) { };
        public static event WallDecoDragCallback OnWallDecoDragEnded = delegate(IEditableGridItem cell, Vector3 position) { };
        public static event WallDecoRotateCallback OnWallDecoRotated = delegate(IEditableGridItem cell, Quaternion rotation) { };

        public static event Action<IEditableGridItem> OnDidEnterWallDecoEditMode = delegate(IEditableGridItem cell) { };
        public static event Action<IEditableGridItem> OnWillLeaveWallDecoEditMode = delegate(IEditableGridItem cell) { };
        public static event Action<IEditableGridItem> OnDidLeaveWallDecoEditMode = delegate(IEditableGridItem cell) { };

        private IEditableGridItem _editableGridItem;
        /// <summary>
        /// The item is looked up once and cached; if none is found, the lookup repeats on every
        /// access and null is passed on.
        /// </summary>
        public IEditableGridItem EditableGridItem {
            get {
                if (_editableGridItem == null)
                    _editableGridItem = gameObject.GetComponent<IEditableGridItem>();
                return _editableGridItem;
            }
        }

        void OnDragStarted(DraggableObject draggableObject) {
            OnWallDecoDragStarted(EditableGridItem, draggableObject.transform.position);
        }
        
        void OnDragUpdated(DraggableObject draggableObject) {
            OnWallDecoDragUpdated(EditableGridItem, draggableObject.transform.position);
        }
        
        void OnDragEnded(DraggableObject draggableObject) {
            OnWallDecoDragEnded(EditableGridItem, draggableObject.transform.position);
        }

        void OnObjectRotated(RotatableObject rotatableObject) {
            OnWallDecoRotated(EditableGridItem, rotatableObject.transform.localRotation);
        }

        /// <summary>
        /// The three edit-mode handlers each map one-to-one onto their static event, so listeners
        /// see the phases in the order these handlers are called.
        /// </summary>
        void DidEnterCellEditMode() {
            OnDidEnterWallDecoEditMode(EditableGridItem);
        }

        void WillLeaveCellEditMode() {
            OnWillLeaveWallDecoEditMode(EditableGridItem);
        }

        void DidLeaveCellEditMode() {
            OnDidLeaveWallDecoEditMode(EditableGridItem);
        }
    }
}

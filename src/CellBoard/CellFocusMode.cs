/*
 * Moves the object and all its children onto the shared static focus layer as soon as the
 * component starts, remembering the previous layer and announcing the Cell through a static
 * entered event. HandleCellFocusLeft reverses this: it restores the stored layer, raises the left
 * event and removes the component.
 */
using UnityEngine;

using Belsavel.Core;

namespace Belsavel.CellBoard
{
	// Attach this script to any cells when selected manually/dragged by the player.
	[RequireComponent(typeof(Cell))]
	public class CellFocusMode : MonoBehaviour
	{
		public delegate	void	CellFocusCallback(
			Cell				cell
		);
		/// <summary>
		/// Both events start with an empty delegate, so raising them with no subscribers does not
		/// throw a null reference.
		/// </summary>
		public static event CellFocusCallback OnCellFocusModeEntered = delegate(Cell a){};
		public static event CellFocusCallback OnCellFocusModeLeft 	 = delegate(Cell a){};

		// Bounds for focus layer.
		public static LayerMaskSingle 	focusLayer;

		/// <summary>
		/// Captured from gameObject.layer before the layer change, since after SetLayerRecursively
		/// that value would already be the focus layer.
		/// </summary>
		private LayerMask			_storedOriginalLayer;
		private Cell 				_cell;

		private void Start() {
			HandleCellFocusEnter();
		}

		private void HandleCellFocusEnter() {
			_storedOriginalLayer = gameObject.layer;			
			this.gameObject.SetLayerRecursively(focusLayer.valueIndex);
			_cell = GetComponent<Cell>();

			OnCellFocusModeEntered(_cell);
		}

		private void HandleCellFocusLeft() {
			this.gameObject.SetLayerRecursively(_storedOriginalLayer);
			OnCellFocusModeLeft(_cell);
			GameObject.Destroy(this);
		}
	}
}

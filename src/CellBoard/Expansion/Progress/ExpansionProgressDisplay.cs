/*
 * Builds a construction placeholder for an expansion under this object's grandparent: one ground
 * tile per cell of the expansion's bounding rectangle, at most one wall tile on a board edge, and
 * an optional progress bar on this object. hideExpansionBlock destroys the block and deactivates
 * and drops the progress bar.
 */
using UnityEngine;
using Belsavel.CellBoard;
using Belsavel.CellBoard.ChangeEvents;
using Belsavel.Currency;
using Belsavel.Core;
using Belsavel.Items;
using Belsavel.InputHandling;

namespace Belsavel.Expansion
{
	public class ExpansionProgressDisplay : MonoBehaviour
	{
		private const string EXPANSION_GROUND_TILE_PREFAB_NAME 		= "tile_construction";
		private const string EXPANSION_WALL_TILE_PREFAB_NAME		= "wall_construction";
		
		private const float kYWallRotation							= 90f;
		private const float kWallOffset								= -0.5f;

		private GameObject _expansionBlock;
		private ProgressBarViewController _progressBarViewController;

		public void ShowExpansionBlock(
			ExpansionModel	expansionModel,
			bool			showTimer = true
			)
		{
			var expansionMessage	= expansionModel.ExpansionMessage;
			
			// Parented two levels up, so the tile positions below are local to that grandparent.
			_expansionBlock			= transform.parent.parent.AddChild("ExpansionBlock");
			var itemInstantiator	= _expansionBlock.AddComponent<ItemInstantiator>();
			
			var boundingRect = expansionMessage.BoundingRect;
			// Rectangle values are truncated to ints; a rectangle at x 2, y 3 with width 3 and
			// height 2 gives six tiles at x 2 to 4 and z 3 to 4.
			var width  = (int)boundingRect.width;
			var height = (int)boundingRect.height;
			var xBase  = (int)boundingRect.x;
			var yBase  = (int)boundingRect.y;
			
			for (int i = 0; i < width; i++) {
				for (int j = 0; j < height; j++) {
					// Declared inside the loop so each callback keeps its own position, even if it
					// runs after the loop moves on.
					var position = new Vector3(xBase + i, 0, yBase + j);
					itemInstantiator.InstantiateItem(EXPANSION_GROUND_TILE_PREFAB_NAME, expansionGroudTile => {
						expansionGroudTile.transform.localPosition = position;
					});
				}
			}
			
			// A wall is added only when the rectangle touches x 0 or y 0; if it touches both, the
			// x branch wins and only that wall is made.
			if(xBase == 0 || yBase == 0) {
				Vector3    position;
				Quaternion rotation;
				
				if(xBase == 0) {
					// Example: yBase 3 on the x edge puts the wall at (-0.5, 0, 3), turned 90
					// degrees about Y.
					position = new Vector3(kWallOffset, 0, yBase);
					rotation = Quaternion.Euler(0f, kYWallRotation, 0f);
				}
				else {
					position = new Vector3(xBase, 0, kWallOffset);
					rotation = Quaternion.Euler(0f, 0f, 0f);
				}
				
				itemInstantiator.InstantiateItem(EXPANSION_WALL_TILE_PREFAB_NAME, expansionWallTile => {
					expansionWallTile.transform.localPosition = position;
					expansionWallTile.transform.localRotation = rotation;
				});
			}

			if (showTimer) {
				// The bar starts from the model's current TimeLeft and total Maturity.
				_progressBarViewController = new ProgressBarViewController(gameObject, expansionModel.TimeLeft, expansionModel.Maturity);
				ProgressBarViewController.PresentWithViewInObject(_progressBarViewController);
			}
		}

		public void hideExpansionBlock(ExpansionModel expansionModel)
		{
			if(_expansionBlock) {
				GameObject.Destroy(_expansionBlock);
				_expansionBlock = null;
			}
			if (_progressBarViewController != null) {
				_progressBarViewController.SetActive(false);
				_progressBarViewController = null;
			}
		}
	}
}

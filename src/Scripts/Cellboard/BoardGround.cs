/*
 * Builds the board's ground tiles as child objects and handles switching tiles or putting them
 * into storage. ReloadData removes the previous ground root and totals the tiles of every ground
 * block in the shared board model. It then instantiates each block. Expansion blocks are built
 * only once their expansion is complete, and adding an expansion later rebuilds its blocks. Tiles
 * arrive asynchronously through an ItemInstantiator, and each arrival advances the counters behind
 * ProgressUpdatedEvent and ProgressCompleteEvent. Each tile is initialised with this object, which
 * implements both IGroundDataSource and IGroundListener, so switching and storing calls come back
 * here.
 */
using Belsavel.Core;
using Belsavel.Core.ChangeEvents;
using Belsavel.Currency;
using Belsavel.Core.Initialization;
using Belsavel.Events;
using UnityEngine;
using System.Collections.Generic;
using System;
using Belsavel.GameModes;
using Belsavel.Items;

namespace Belsavel.CellBoard
{
	public class BoardGround : BoardFeature, IGroundDataSource, IGroundListener, IProgressNotifier
	{
		/// <summary>
		/// Both events start with an empty delegate, so they can be raised without a null check.
		/// </summary>
		public event Action<IProgressNotifier,float> ProgressUpdatedEvent = delegate{};
		public event Action<IProgressNotifier> ProgressCompleteEvent = delegate{};
		
		private GameObject _view;

		/// <summary>
		/// Ground block objects keyed by expansion id; building a block destroys and replaces any
		/// object already stored under its id.
		/// </summary>
		private Dictionary<int, GameObject> _expansionBlocks = new Dictionary<int, GameObject>();
		/// <summary>
		/// Total tiles across all ground blocks at the last reload; _numLoadedTiles counts tiles
		/// that arrived or were skipped, and the ratio of the two is the load progress.
		/// </summary>
		private int _numTilesToLoad;
		private int _numLoadedTiles;
		
		public SharedBoard Model { get { return Singleton<SharedBoard>.Instance; } }
		
		private float TileLoadProgress {
			get {
				// With no tiles the load counts as finished instead of dividing by zero;
				// otherwise, for example, 30 of 120 tiles gives 0.25.
				if(_numTilesToLoad == 0) {
					return 1.0f;
				}
				return (float)_numLoadedTiles/_numTilesToLoad;
			}
		}
		
		protected override void HandleAwake()
		{
			base.HandleAwake();
			BoardExpansionFeatureModel.OnExpansionAdded += HandleOnExpansionAdded;
		}
		
		//Clean up calbacks
		protected override void HandleOnDestroy()
		{
			base.HandleOnDestroy();
			BoardExpansionFeatureModel.OnExpansionAdded -= HandleOnExpansionAdded;
		}
		
		//Load expansion block when expansion added
		private void HandleOnExpansionAdded(int expansionId)
		{
			// Rebuilds every block of the added expansion; CanInstantiateGroundBlock lets them
			// through only if the model already marks that expansion complete.
			foreach(var groundBlock in Model.Ground.groundBlocks) {
				if(groundBlock.expansionId == expansionId) {
					InstantiateGroundBlock(groundBlock);
				}
			}
		}

		protected override void ReloadData()
		{
			// Destroying the old root removes all earlier tiles, and stopping coroutines ends any
			// loading still running on this component.
			if(_view != null) {
				Destroy(_view);
				StopAllCoroutines();
			}
			
			_view = transform.AddChild("Ground");
			_view.transform.parent = transform;
			_view.transform.localPosition = new Vector3(0.0f, 0.01f, 0.0f);

			// Counters are reset and the full total is summed before any block is built, so
			// progress from the first arriving tiles already uses the final denominator.
			_numTilesToLoad = 0;
			_numLoadedTiles = 0;
			
			foreach(var groundBlock in Model.Ground.groundBlocks) {
				_numTilesToLoad += (groundBlock.NumTilesX*groundBlock.NumTilesZ);
			}
			
			foreach(var groundBlock in Model.Ground.groundBlocks) {
				InstantiateGroundBlock(groundBlock);
			}
		}
		
		private bool CanInstantiateGroundBlock(GroundBlockMessage groundBlock)
		{
			// Non-expansion blocks are always built; expansion blocks only when the user has that
			// expansion and it is complete.
			if(!groundBlock.IsExpansion) {return true;}
			UserExpansionMessage expansion = Model.UserExpansion(groundBlock.expansionId);
			return expansion != null && expansion.IsComplete;
		}
		
		private void InstantiateGroundBlock(GroundBlockMessage groundBlock)
		{			
			if(!CanInstantiateGroundBlock(groundBlock)) {
				// Skipped tiles count as loaded so the loaded count can still reach
				// _numTilesToLoad and fire ProgressCompleteEvent.
				_numLoadedTiles += (groundBlock.NumTilesX*groundBlock.NumTilesZ);
				return;
			}
			
			// Rebuilding a block with an id already present destroys the earlier object, so
			// re-adding an expansion replaces its ground rather than duplicating it.
			if(_expansionBlocks.ContainsKey(groundBlock.expansionId)) {
				GameObject expansionBlock = _expansionBlocks[groundBlock.expansionId];
				if(expansionBlock != null) {
					Destroy(expansionBlock);
				}
				_expansionBlocks.Remove(groundBlock.expansionId);
			}

			var groundBlockObject = new GameObject(string.Format("GroundBlock w:{0} h:{1} exp:{2}", groundBlock.width, groundBlock.height, groundBlock.expansionId));
			groundBlockObject.transform.parent = _view.transform;
			groundBlockObject.transform.localPosition = groundBlock.Position;

			var instantiater = groundBlockObject.AddComponent<ItemInstantiator>();
			_expansionBlocks[groundBlock.expansionId] = groundBlockObject;
			
			for(int x = 0; x < groundBlock.NumTilesX; x++) {
				for(int z = 0; z < groundBlock.NumTilesZ; z++) {
					var tileId = groundBlock.GetTileId(x, z);
					// Tile index x maps to local z and z to local x, so grid coordinates add the
					// block position on the swapped axis: a block at Position (4,0,10) places tile
					// x=2,z=3 at local (3,0,2) with gridX 12 and gridZ 7.
					Vector3 position = new Vector3(z, 0f, x);
					int gridX = x+Mathf.RoundToInt(groundBlock.Position.z);
					int gridZ = z+Mathf.RoundToInt(groundBlock.Position.x);

					// Each callback captures its own position, gridX and gridZ because they are
					// declared inside the loop; a loaded object without a GroundBlock component is
					// destroyed but still counted as loaded.
					instantiater.InstantiateItem(tileId, delegate(GameObject newObject) {
						newObject.transform.localPosition = position;
						
						var groundBlockComp = newObject.GetComponent<GroundBlock>();
						if(groundBlockComp == null) {
							Destroy(newObject);
						} else {
							groundBlockComp.name = string.Format("Ground w:{0} h:{1} exp:{2}", gridX, gridZ, groundBlock.expansionId);
							groundBlockComp.GridX = gridX;
							groundBlockComp.GridZ = gridZ;
							groundBlockComp.InitWithListenerAndExpansionId(tileId, this, this, groundBlock.expansionId);
						}

						_numLoadedTiles++;
						ProgressUpdatedEvent(this, TileLoadProgress);
						// Completion fires only when the counter equals the total exactly.
						if(_numLoadedTiles == _numTilesToLoad) {
							ProgressCompleteEvent(this);
						}
					});
				}
			}
		}
		
		#region IGroundDataSource
		public void GroundTileSwitched(GroundBlock block)
		{
			// The tile currently selected in ground edit mode is the one placed.
			var selectedGroundTile = GroundEditMode.tileId;
			
			var message = new PlaceGroundTileChangeEventMessage(selectedGroundTile, block.GridX, block.GridZ);
			var groundTileData = CellBoardItemList.Instance.LoadById(selectedGroundTile);

			// A stored copy is used up first; only without one is currency checked and spent, and
			// an unaffordable tile returns before any change is recorded.
			if(BoardStorageManager.Instance.HasItem(selectedGroundTile)) {
				BoardStorageManager.Instance.UnstoreItem(selectedGroundTile);
			} else {
				if(!CurrencyManager.Instance.CheckIfUserCanAfford(groundTileData)) {
					return;
				} else {
					CurrencyManager.Instance.SpendCurrency(groundTileData);
					EventManager.BroadcastEvent(new GainItemEvent(selectedGroundTile, 1));
				}
			}			
			// The change event is queued before the model's block data is updated.
			ChangeEventController.Instance.AddChangeEvent(message);

			// Only the first ground block with the tile's expansion id gets the new tile id.
			foreach(var groundBlock in Model.Ground.groundBlocks) {
				if(groundBlock.expansionId != block.ExpansionId){
					continue;
				}
				
				groundBlock.SetTileId(block.Z, block.X, selectedGroundTile);
				break;
			}
			EventManager.BroadcastEvent(new PlaceItemEvent(selectedGroundTile));
		}
		
		public void StoredGroundBlock(GroundBlock block)
		{
			// The tile is added to storage before its block is destroyed.
			BoardStorageManager.Instance.StoreBoardItem(block.TileID);
			block.DestroyBlock();
		}
		
		public bool CanSwitchGroundTile(int tileId, int originalTileId)
		{
			var tileData = CellBoardItemList.Instance.LoadById(tileId);
			
			// Unknown tile ids and switching a tile to itself are refused; otherwise the switch is
			// allowed if a stored copy exists or the user can afford one.
			if(tileData == null) {return false;}
			if(tileId == originalTileId) {return false;}

			if(!BoardStorageManager.Instance.HasItem(tileId) && !CurrencyManager.Instance.CheckIfUserCanAfford(tileData)) {
				return false;
			}
			
			return true;
		}
		#endregion

		public ItemInstantiator GetItemInstantiator()
		{
			// Returns the instantiator on this object, adding one on first use; each ground block
			// uses its own separate instantiator.
			return gameObject.GetOrAddComponent<ItemInstantiator>();
		}
	}
}

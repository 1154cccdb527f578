/*
 * A ground tile that, when tapped during GroundEditMode, replaces itself with a newly instantiated
 * tile of the selected id. The data source decides whether the switch is allowed and supplies the
 * instantiator. The new block copies this block's parent, local position, name, grid coordinates,
 * data source, listener and expansion id. The listener is then told about the new block and handed
 * this one.
 */
using UnityEngine;
using Belsavel.Core;
using Belsavel.GameModes;
using Belsavel.InputHandling;

namespace Belsavel.CellBoard
{
	public class GroundBlock : MonoBehaviour
	{
		private int _tileId;
		private int _expansionId;
		private IGroundDataSource _dataSource;
		private IGroundListener _listener;

		public int GridX { get; set; }
		public int GridZ { get; set; }

		public int X
		{
			get { return Mathf.RoundToInt(transform.localPosition.x); }
		}

		public int Z
		{
			get { return Mathf.RoundToInt(transform.localPosition.z); }
		}

		public int TileID
		{
			get { return _tileId; }
		}

		public int ExpansionId
		{
			get { return _expansionId; }
		}

		public void InitWithListenerAndExpansionId(int tileId, IGroundDataSource dataSource, IGroundListener listener, int expansionId)
		{
			_tileId = tileId;
			_dataSource = dataSource;
			_listener = listener;
			_expansionId = expansionId;
			// Calling this again reuses an existing TappableObject rather than adding a second
			// one.
			gameObject.GetOrAddComponent<TappableObject>();
		}

		public void DestroyBlock()
		{
			Destroy(gameObject);
		}

		private void OnObjectTapEnded(TappableObject tappableObject)
		{
			if (_dataSource == null || !GameModeManager.IsInstantiated())
			{
				return;
			}
			if (!(GameModeManager.Instance.CurrentGameMode is GroundEditMode))
			{
				return;
			}

			int newTileId = GroundEditMode.tileId;
			if (!_dataSource.CanSwitchGroundTile(newTileId, _tileId))
			{
				return;
			}

			// Parent and position are captured before the request, so the callback places the new
			// tile where this block was at tap time.
			Transform parent = transform.parent;
			Vector3 position = transform.localPosition;
			_dataSource.GetItemInstantiator().InstantiateItem(newTileId, delegate(GameObject newObject) {
				GroundBlock newBlock = newObject.GetComponent<GroundBlock>();
				// If the new object has no GroundBlock, or this block has been destroyed in the
				// meantime (Unity null), the new object is discarded and nothing is reported.
				if (newBlock == null || this == null)
				{
					Destroy(newObject);
					return;
				}
				newObject.transform.SetParent(parent, false);
				newObject.transform.localPosition = position;
				newObject.name = name;
				newBlock.GridX = GridX;
				newBlock.GridZ = GridZ;
				newBlock.InitWithListenerAndExpansionId(newTileId, _dataSource, _listener, _expansionId);
				_listener.GroundTileSwitched(newBlock);
				_listener.StoredGroundBlock(this);
			});
		}
	}
}

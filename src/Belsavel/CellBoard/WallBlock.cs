/*
 * Scene component for one wall tile. It holds the WallMessage, tile id, data sources and listener
 * that InitWithData stores, and the other members rely on that call having run. It owns at most
 * one WallDecoBlock, moves decorations between walls and reports each addition and removal to the
 * listener. Tapping the wall while WallEditMode is the current game mode asks the data source to
 * instantiate the selected tile. The new block is initialized with this wall's data and placement,
 * the shared message's item id is updated, and both blocks go to the listener.
 */
using UnityEngine;
using Belsavel.Core;
using Belsavel.GameModes;
using Belsavel.InputHandling;

namespace Belsavel.CellBoard
{
	public class WallBlock : MonoBehaviour
	{
		public WallDecoBlock decorBlock;

		private WallMessage _wallMessage;
		private int _tileId;
		private IWallDataSource _dataSource;
		private IWallDecoDataSource _decoDataSource;
		private IWallListener _listener;

		public WallMessage WallMessage
		{
			get { return _wallMessage; }
		}

		public int TileId
		{
			get { return _tileId; }
		}

		public WallOrientation Orientation
		{
			get
			{
				// The y rotation is rounded to whole degrees and taken modulo 180. An angle of 0
				// or 180 gives X, 90 or 270 gives Z, and any other nonzero remainder also maps to
				// Z.
				int rotation = Mathf.RoundToInt(transform.eulerAngles.y) % 180;
				return rotation == 0 ? WallOrientation.X : WallOrientation.Z;
			}
		}

		public void InitWithData(WallMessage wallMessage, Vector3 position, Quaternion rotation, int tileId,
		                         IWallDataSource dataSource, IWallDecoDataSource decoDataSource, IWallListener listener)
		{
			_wallMessage = wallMessage;
			_tileId = tileId;
			_dataSource = dataSource;
			_decoDataSource = decoDataSource;
			_listener = listener;

			transform.localPosition = position;
			transform.localRotation = rotation;
			gameObject.GetOrAddComponent<TappableObject>();
		}

		public void AddDecoration(WallDecoBlock decoration)
		{
			if (decoration == null)
			{
				return;
			}
			// Replacing a different decoration destroys the old one, because RemoveDecoration is
			// called with true.
			if (decorBlock != null && decorBlock != decoration)
			{
				RemoveDecoration(true);
			}
			// If the decoration still belongs to another wall, that wall releases it without
			// destroying it, so the same object can move here.
			if (decoration.Wall != null && decoration.Wall != this && decoration.Wall.decorBlock == decoration)
			{
				decoration.Wall.RemoveDecoration(false);
			}

			decorBlock = decoration;
			decoration.SetWall(this);
			// Parenting with worldPositionStays false and then zeroing the local pose snaps the
			// decoration onto the wall's origin and rotation.
			decoration.transform.SetParent(transform, false);
			decoration.transform.localPosition = Vector3.zero;
			decoration.transform.localRotation = Quaternion.identity;

			if (_listener != null)
			{
				_listener.WallDecoAdded(decoration);
			}
		}

		public void RemoveDecoration(bool destroyDecoration)
		{
			if (decorBlock == null)
			{
				return;
			}

			WallDecoBlock decoration = decorBlock;
			// The field is cleared before the listener runs, so the listener already sees this
			// wall without a decoration.
			decorBlock = null;
			if (_listener != null)
			{
				_listener.WallDecoRemoved(decoration);
			}
			if (destroyDecoration)
			{
				decoration.DestroyBlock();
			}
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
			if (!(GameModeManager.Instance.CurrentGameMode is WallEditMode))
			{
				return;
			}

			// The target tile comes from WallEditMode's static tileId, and the data source can
			// veto the switch.
			int newTileId = WallEditMode.tileId;
			if (!_dataSource.CanSwitchWallTile(newTileId, _tileId))
			{
				return;
			}

			// The placement and parent are captured now because the instantiation callback may run
			// later.
			Vector3 position = transform.localPosition;
			Quaternion rotation = transform.localRotation;
			Transform parent = transform.parent;
			_dataSource.GetItemInstantiator().InstantiateItem(newTileId, delegate(GameObject newObject) {
				WallBlock newBlock = newObject.GetComponent<WallBlock>();
				// this == null uses Unity's overloaded check, which catches a wall destroyed
				// before instantiation finished. In that case the new object is discarded.
				if (newBlock == null || this == null)
				{
					Destroy(newObject);
					return;
				}
				newObject.transform.SetParent(parent, false);
				// The new block takes over the same WallMessage instance, so the itemId assignment
				// below updates the record both blocks share.
				newBlock.InitWithData(_wallMessage, position, rotation, newTileId, _dataSource, _decoDataSource, _listener);
				if (_wallMessage != null)
				{
					_wallMessage.itemId = newTileId;
				}
				// The listener receives the old and new blocks. This block is not destroyed here.
				_listener.WallTileSwitched(this, newBlock);
			});
		}
	}
}

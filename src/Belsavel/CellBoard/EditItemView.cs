/*
 * Drives an edit menu for one editable item at a time on top of the game-mode manager. Edit, or a
 * cell or wall-deco drag start, selects the item and enables the edit mode with this view as
 * listener; Place, Store, Sell and Cancel end the mode. The mode callbacks show or hide the menu
 * and send Unity messages to the item's transform. When the mode ends, an item not placed in the
 * world has its object destroyed, while a placed one gets ResetPosition.
 */
using UnityEngine;
using Belsavel.GameModes;

namespace Belsavel.CellBoard
{
	public class EditItemView : MonoBehaviour, IGameModeListener<EditableItemEditMode>
	{
		/// <summary>
		/// Set to the last instance that woke; OnDestroy clears it only if it still points here, so
		/// a newer instance is kept.
		/// </summary>
		public static EditItemView Instance { get; private set; }

		public GameObject menu;

		private IEditableItem _item;

		public IEditableItem Item
		{
			get { return _item; }
		}

		public bool IsSubscribed { get; set; }

		void Awake()
		{
			Instance = this;
			CellEventManager.OnCellDragStarted += HandleOnCellDragStarted;
			WallDecoEventManager.OnWallDecoDragStarted += HandleOnCellDragStarted;
			menu.SetActive(false);
		}

		void OnDestroy()
		{
			CellEventManager.OnCellDragStarted -= HandleOnCellDragStarted;
			WallDecoEventManager.OnWallDecoDragStarted -= HandleOnCellDragStarted;
			if (Instance == this)
			{
				Instance = null;
			}
		}

		public void Edit(IEditableItem item)
		{
			// Reselecting the current item returns early, so the mode is not disabled and
			// re-enabled for it.
			if (_item == item)
			{
				return;
			}
			if (_item != null)
			{
				GameModeManager.Instance.DisableGameMode<EditableItemEditMode>();
			}
			_item = item;
			GameModeManager.Instance.EnableGameMode<EditableItemEditMode>(this);
		}

		private void HandleOnCellDragStarted(IEditableGridItem item, Vector3 position)
		{
			Edit(item);
		}

		public void Place()
		{
			if (_item == null)
			{
				return;
			}
			// Snaps first so the position that is committed or validated below is the snapped one.
			SendToItem("SnapToTarget");
			if (_item.IsPlacedInWorld())
			{
				_item.CommitPosition();
			}
			else if (!_item.IsItemPlacementValid() || !_item.AddItem())
			{
				return;
			}
			Leave();
		}

		public void Rotate()
		{
			if (_item != null && _item.CanRotateEditableItem())
			{
				_item.RotateEditableItem();
			}
		}

		public void Store()
		{
			if (_item != null && _item.IsPlacedInWorld() && _item.CanStoreEditableItem() && _item.StoreEditableItem())
			{
				SendToItem("DidLeaveCellEditMode");
				// The item is cleared before Leave, so DidLeaveGameMode takes its null branch and
				// neither destroys nor resets a stored item.
				_item = null;
				Leave();
			}
		}

		public void Sell()
		{
			if (_item != null && _item.IsPlacedInWorld() && _item.CanSellEditableItem())
			{
				_item.SellEditableItem();
				SendToItem("DidLeaveCellEditMode");
				_item = null;
				Leave();
			}
		}

		public void Cancel()
		{
			Leave();
		}

		private void Leave()
		{
			GameModeManager.Instance.DisableGameMode<EditableItemEditMode>();
		}

		private void SendToItem(string message)
		{
			if (_item != null && _item.ObjectTransform != null)
			{
				_item.ObjectTransform.SendMessage(message, SendMessageOptions.DontRequireReceiver);
			}
		}

		public void WillEnterGameMode()
		{
		}

		public void DidEnterGameMode()
		{
			menu.SetActive(true);
			SendToItem("DidEnterCellEditMode");
		}

		public void WillReenterGameMode()
		{
		}

		public void DidReenterGameMode()
		{
		}

		public void WillLeaveGameMode()
		{
			SendToItem("WillLeaveCellEditMode");
		}

		public void DidLeaveGameMode()
		{
			menu.SetActive(false);
			// A null item (after Store or Sell) or one whose transform is gone only has its
			// reference cleared.
			if (_item == null || _item.ObjectTransform == null)
			{
				_item = null;
				return;
			}
			// An item not placed in the world is only kept through a successful Place, so leaving
			// any other way destroys its object.
			if (!_item.IsPlacedInWorld())
			{
				SendToItem("DidLeaveCellEditMode");
				Destroy(_item.ObjectTransform.gameObject);
			}
			else
			{
				_item.ResetPosition();
				SendToItem("DidLeaveCellEditMode");
			}
			_item = null;
		}
	}
}

/*
 * Shows an upgrade panel while a placed cell with an available upgrade is in edit mode. The panel
 * describes the upgraded item, its cash cost, the parts needed against those in storage, the
 * unlock level and the gem price for buying all parts. It passes itself to Cell.Upgrade as data
 * source and delegate. In that role it reports whether upgrading is allowed and the target item,
 * and on the upgrade callbacks it queues a change event, uses up the parts and ends edit mode.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Belsavel.Core;
using Belsavel.Core.ChangeEvents;
using Belsavel.GameModes;
using Belsavel.Items;

namespace Belsavel.CellBoard
{
	public class CellUpgradeView : MonoBehaviour, ICellBoardItemUpgradeDataSource, ICellBoardItemUpgradeDelegate
	{
		public GameObject panel;
		public Text descriptionText;
		public Button buyAllButton;
		public Button upgradeButton;

		private Cell _cell;
		private ItemUpgradeModel _model;

		void Awake()
		{
			CellEventManager.OnDidEnterCellEditMode += HandleOnDidEnterCellEditMode;
			CellEventManager.OnDidLeaveCellEditMode += HandleOnDidLeaveCellEditMode;
			panel.SetActive(false);
		}

		void OnDestroy()
		{
			CellEventManager.OnDidEnterCellEditMode -= HandleOnDidEnterCellEditMode;
			CellEventManager.OnDidLeaveCellEditMode -= HandleOnDidLeaveCellEditMode;
		}

		private void HandleOnDidEnterCellEditMode(IEditableGridItem item)
		{
			Cell cell = item as Cell;
			// Items that are not cells, cells not yet placed in the world and items without an
			// upgrade are ignored.
			if (cell == null || !cell.IsPlacedInWorld())
			{
				return;
			}
			ItemUpgradeModel model = new ItemUpgradeModel(cell.ItemId);
			if (!model.HasUpgrade)
			{
				return;
			}
			_cell = cell;
			_model = model;
			panel.SetActive(true);
			Refresh();
		}

		private void HandleOnDidLeaveCellEditMode(IEditableGridItem item)
		{
			_cell = null;
			_model = null;
			panel.SetActive(false);
		}

		private void Refresh()
		{
			ICellBoardItemMessage upgraded = _model.UpgradedItem;
			// A part of quantity 2 named Plank, with 1 in storage, reads "2x Plank (1 in
			// storage)". Parts are joined with commas.
			string parts = string.Join(", ", _model.PartsForUpgrade.Parts.Select(part => part.quantity + "x " + ItemName(part.partId) + " (" + BoardStorageManager.Instance.GetNumberInStorage(part.partId) + " in storage)"));
			// The unlock clause appears only while the upgrade is locked, and the buy-all clause
			// only while parts are still needed.
			descriptionText.text = "Upgrade to " + upgraded.BaseItem.name + ": " + upgraded.CellBoardItem.cost + " cash" + (parts.Length > 0 ? ", " + parts : "")
				+ (_model.IsUpgradeUnlocked ? "" : ", unlocks at level " + _model.UpgradeUnlockLevel)
				+ (_model.NeedsParts ? ", buy all for " + _model.BuyAllCost + " gems" : "");
			// Buy-all is offered only for an unlocked upgrade that still needs parts, and the
			// upgrade button only when CanUpgrade holds.
			buyAllButton.gameObject.SetActive(_model.IsUpgradeUnlocked && _model.NeedsParts);
			upgradeButton.gameObject.SetActive(CanUpgrade(_cell));
		}

		private static string ItemName(int itemId)
		{
			ICellBoardItemMessage item = CellBoardItemList.Instance.LoadById(itemId);
			// An unknown item id shows as its number.
			return item != null ? item.BaseItem.name : itemId.ToString();
		}

		public void BuyAll()
		{
			// Refreshes only when the purchase succeeds, which updates the storage counts and the
			// buttons.
			if (_model != null && _model.BuyAllParts())
			{
				Refresh();
			}
		}

		public void Upgrade()
		{
			if (_cell != null)
			{
				_cell.Upgrade(this, this);
			}
		}

		public bool CanUpgrade(Cell cell)
		{
			// Upgrading needs an unlocked upgrade, no missing parts and a cell not under
			// construction. Without a model the answer is false.
			return _model != null && _model.IsUpgradeUnlocked && !_model.NeedsParts && !cell.IsBeingBuilt();
		}

		public int UpgradedItemId(Cell cell)
		{
			// Reads the model without a null check, so it is only valid while a cell is in edit
			// mode here.
			return _model.UpgradedItem.BaseItem.itemId;
		}

		public void CellItemWillUpgrade(Cell cell)
		{
			Singleton<ChangeEventController>.Instance.AddChangeEvent(new UpgradeCellChangeEventMessage(cell.CellId, UpgradedItemId(cell)));
			_model.UseAllParts();
		}

		public void CellItemUpgraded(Cell cell)
		{
			GameModeManager.Instance.DisableGameMode<EditableItemEditMode>();
		}
	}
}

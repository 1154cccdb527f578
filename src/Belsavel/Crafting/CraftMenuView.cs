/*
 * Keeps a row of action buttons in step with the selected craft cell. Board events hook every
 * craft cell as it is added, and selecting a cell makes it current through Show. Each frame,
 * Update compares the cell's state string with the one last drawn and calls Refresh only when they
 * differ, so buttons are rebuilt on a state change rather than every frame. Refresh clears the
 * holder and adds buttons for the current state: one per recipe when idle, or a single speed-up,
 * harvest or collect button.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Belsavel.CellBoard;
using Belsavel.Currency;
using Belsavel.Items;

namespace Belsavel.Crafting
{
	public class CraftMenuView : MonoBehaviour
	{
		public Button buttonPrefab;
		public Transform buttonsHolder;

		/// <summary>
		/// Cells that already have a select handler. HashSet.Add returns false for a repeat, so a
		/// cell reported by both board events subscribes only once.
		/// </summary>
		private readonly HashSet<CraftCellBehaviour> _hooked = new HashSet<CraftCellBehaviour>();
		private string _shownState;

		public CraftCellBehaviour Craft { get; private set; }

		void OnEnable()
		{
			BoardManager.OnCellAddedToBoard += Hook;
			BoardManager.OnInitialCellsAddedToBoard += HandleOnInitialCellsAddedToBoard;
		}

		void OnDisable()
		{
			BoardManager.OnCellAddedToBoard -= Hook;
			BoardManager.OnInitialCellsAddedToBoard -= HandleOnInitialCellsAddedToBoard;
		}

		private void HandleOnInitialCellsAddedToBoard(List<Cell> cells)
		{
			foreach (Cell cell in cells)
			{
				Hook(cell);
			}
		}

		private void Hook(Cell cell)
		{
			CraftCellBehaviour craft = cell.GetComponent<CraftCellBehaviour>();
			if (craft != null && _hooked.Add(craft))
			{
				craft.OnSelected += () => Show(craft);
			}
		}

		public void Show(CraftCellBehaviour craft)
		{
			Craft = craft;
			// Null never equals a StateName result, so the next Update redraws even when the new
			// cell is in the same state as the old one.
			_shownState = null;
		}

		void Update()
		{
			// With no cell the state is the empty string, which differs from the initial null, so
			// the first frame clears the holder.
			string state = Craft == null ? "" : StateName(Craft);
			if (state != _shownState)
			{
				_shownState = state;
				Refresh();
			}
		}

		private void Refresh()
		{
			for (int i = buttonsHolder.childCount - 1; i >= 0; i--)
			{
				Destroy(buttonsHolder.GetChild(i).gameObject);
			}
			if (Craft == null)
			{
				return;
			}
			CraftCellBehaviour craft = Craft;
			if (craft.IsIdle())
			{
				foreach (ICraftMessage message in CraftList.Instance.Crafts.Cast<ICraftMessage>().OrderBy(c => c.BaseCraft.craftId))
				{
					CraftMessage baseCraft = message.BaseCraft;
					// Each part adds its own leading comma, so two parts give ", 2x Wood, 1x Nail"
					// after the price.
					string parts = string.Concat(baseCraft.Parts.Select(p => ", " + p.quantity + "x " + ItemName(p.partId)));
					string price = baseCraft.GetCurrencyCost() + (baseCraft.GetCurrencyType() == CurrencyManager.CurrencyType.FAVORPOINTS ? " gems" : " cash");
					AddButton("Craft" + baseCraft.craftId, baseCraft.name + ": " + price + parts + ", " + baseCraft.Maturity + " s").onClick.AddListener(() => craft.StartCraft(baseCraft.craftId));
				}
			}
			else if (craft.IsCrafting())
			{
				AddButton("SpeedUpButton", "Speed up: " + craft.FertilizeCost + " gems").onClick.AddListener(() => craft.Fertilize());
			}
			else if (craft.IsReadyToHarvest())
			{
				AddButton("HarvestButton", "Harvest").onClick.AddListener(() => craft.HarvestCraft());
			}
			else if (craft.IsReadyToCollect())
			{
				AddButton("CollectButton", "Collect " + ItemName(craft.SecondaryItemId)).onClick.AddListener(() => craft.CollectCraft());
			}
		}

		public static string StateName(CraftCellBehaviour craft)
		{
			if (craft.IsCrafting())
			{
				return "crafting " + CraftList.Instance.LoadById(craft.Cell.CellInfo.BaseCell.craftId).BaseCraft.name;
			}
			if (craft.IsReadyToHarvest())
			{
				return "ready to harvest";
			}
			if (craft.IsReadyToCollect())
			{
				return "ready to collect " + ItemName(craft.SecondaryItemId);
			}
			return craft.IsIdle() ? "idle" : "";
		}

		private Button AddButton(string name, string label)
		{
			Button button = Instantiate(buttonPrefab.gameObject, buttonsHolder).GetComponent<Button>();
			button.name = name;
			button.GetComponentInChildren<Text>().text = label;
			return button;
		}

		private static string ItemName(int itemId)
		{
			IItemMessage item = ItemList.Instance.LoadById(itemId);
			return item != null ? item.BaseItem.name : "item " + itemId;
		}
	}
}

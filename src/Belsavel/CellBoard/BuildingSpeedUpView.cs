/*
 * Shows a panel for a selected building that is still under construction, with its time left and
 * the gem cost to finish it now. It hooks the selection event of each building cell added to the
 * board, including the initial batch. Update refreshes the texts every frame and hides the panel
 * once the building is gone or finished. SpeedUp hides it after a successful purchase.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Belsavel.CellBoard
{
	public class BuildingSpeedUpView : MonoBehaviour
	{
		public GameObject panel;
		public Text timerText;
		public Text costText;

		private CellBuildingBehaviour _building;

		void Awake()
		{
			BoardManager.OnInitialCellsAddedToBoard += HandleOnInitialCellsAddedToBoard;
			BoardManager.OnCellAddedToBoard += HandleOnCellAddedToBoard;
			panel.SetActive(false);
		}

		void OnDestroy()
		{
			BoardManager.OnInitialCellsAddedToBoard -= HandleOnInitialCellsAddedToBoard;
			BoardManager.OnCellAddedToBoard -= HandleOnCellAddedToBoard;
		}

		private void HandleOnInitialCellsAddedToBoard(List<Cell> cells)
		{
			foreach (Cell cell in cells)
			{
				HandleOnCellAddedToBoard(cell);
			}
		}

		private void HandleOnCellAddedToBoard(Cell cell)
		{
			CellBuildingBehaviour building = cell.GetComponent<CellBuildingBehaviour>();
			if (building != null)
			{
				building.OnSelected += () => Show(building);
			}
		}

		public void Show(CellBuildingBehaviour building)
		{
			_building = building;
			panel.SetActive(true);
			// Calling Update right away fills the texts, or hides the panel again if the building
			// has already finished.
			Update();
		}

		public void Hide()
		{
			_building = null;
			panel.SetActive(false);
		}

		public void SpeedUp()
		{
			if (_building != null && _building.FertilizeBuilding())
			{
				Hide();
			}
		}

		void Update()
		{
			if (_building == null)
			{
				if (panel.activeSelf)
				{
					Hide();
				}
				return;
			}
			if (!_building.CellBuildingModel.IsBuilding)
			{
				Hide();
				return;
			}
			timerText.text = _building.BuildingItemName + ": " + _building.TimeLeft + " s left";
			costText.text = "Speed up for " + _building.FertilizeCost + " gems";
		}
	}
}

// The Unity player's part: the city-builder's crafting, order board and scheduled grants: their models, the craft state machine's transitions, their menus and what look shows of them.
using System;
using System.Linq;
using System.Text;
using Belsavel.CellBoard;
using Belsavel.Core.GameContext;
using Belsavel.Crafting;
using Belsavel.Items;
using Belsavel.OrderBoard;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		// The models the crafting, the order board, the loot drops and the grants read (Crafts is the foundation's).
		private static void AddCellBoardCraftModels(GameObject loader)
		{
			Model<ItemGrantSchedules>(loader, "ItemGrantSchedules", CacheDataType.System);
			Model<UserScheduledItemGrantList>(loader, UserScheduledItemGrantList.USER_SCHEDULED_ITEM_GRANT_GAME_CONTEXT_MODEL_KEY, CacheDataType.User);
			Model<AppUserOrderBoard>(loader, "UserOrders", CacheDataType.User).cooldownSpeedUpCost = 4;
		}

		// CraftStateMachine: Idle, Crafting until the craft matures (or is sped up), ReadyToHarvest, ReadyToCollect while a product waits on the cell.
		private static void AddCraftTransitions(RuntimeAnimatorController craft)
		{
			Predicate<object> notZero = value => !Equals(value, 0);
			Host.AddAnimatorTransition(craft, "Idle", "ReadyToCollect", "SecondaryItemId", notZero);
			Host.AddAnimatorTransition(craft, "Idle", "Crafting", "CraftId", notZero);
			Host.AddAnimatorTransition(craft, "Crafting", "ReadyToHarvest", "CraftMaturityReached", true);
			Host.AddAnimatorTransition(craft, "ReadyToHarvest", "ReadyToCollect", "SecondaryItemId", notZero);
			Host.AddAnimatorTransition(craft, "ReadyToHarvest", "Idle", "CraftId", 0);
			Host.AddAnimatorTransition(craft, "ReadyToCollect", "Idle", "SecondaryItemId", 0);
		}

		// The scheduled grants' manager (it grants when the board is in), then the craft menu over the last tapped craft cell.
		private static void BuildCellBoardCraftMenus(GameObject canvas)
		{
			new GameObject("ScheduledItemGrantsManager").AddComponent<AppScheduledItemGrantsManager>();

			GameObject craftMenu = Ui(canvas, "CraftMenu");
			CraftMenuView craft = craftMenu.AddComponent<CraftMenuView>();
			craft.buttonsHolder = Ui(craftMenu, "Buttons").transform;
			craft.buttonPrefab = Host.BuildPrefab(() => MenuButton("CraftButton")).GetComponent<Button>();
			GameObject orderBoard = Ui(canvas, "OrderBoard");
			OrderBoardView orders = orderBoard.AddComponent<OrderBoardView>();
			orders.ordersHolder = Ui(orderBoard, "Orders").transform;
			orders.buttonPrefab = Host.BuildPrefab(() => MenuButton("OrderButton")).GetComponent<Button>();
		}
	}

	public static partial class Screen
	{
		// Each craft cell's state, the craft menu's buttons, then the order board's orders and buttons.
		private static void LookCellBoardCraft(StringBuilder text)
		{
			foreach (OrderBoardView board in UnityEngine.Object.FindObjectsOfType<OrderBoardView>())
			{
				foreach (Button button in board.ordersHolder.GetComponentsInChildren<Button>())
				{
					text.AppendLine("  order board " + button.name + ": " + button.GetComponentInChildren<Text>().text);
				}
			}
			foreach (CraftCellBehaviour craft in UnityEngine.Object.FindObjectsOfType<CraftCellBehaviour>().OrderBy(c => c.Cell.CellId))
			{
				text.AppendLine("  craft cell " + craft.Cell.CellId + ": " + CraftMenuView.StateName(craft) + (craft.IsCrafting() ? ", " + craft.CraftTimeRemaining + " s left" : ""));
			}
			foreach (CraftMenuView menu in UnityEngine.Object.FindObjectsOfType<CraftMenuView>().Where(m => m.Craft != null))
			{
				foreach (Button button in menu.buttonsHolder.GetComponentsInChildren<Button>())
				{
					text.AppendLine("  craft menu of cell " + menu.Craft.Cell.CellId + " " + button.name + ": " + button.GetComponentInChildren<Text>().text);
				}
			}
		}
	}
}

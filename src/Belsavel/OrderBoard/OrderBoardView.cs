/*
 * Shows the active orders as buttons. Each frame it builds a text summary of the board and
 * rebuilds the buttons only when that summary changes. Each order gets a disabled label button
 * plus action buttons chosen by its state: speed up during cooldown; deliver, and buy missing
 * items when it cannot be delivered, before delivery; complete once delivery has started.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Belsavel.CellBoard;
using Belsavel.Core;
using Belsavel.Items;

namespace Belsavel.OrderBoard
{
	public class OrderBoardView : MonoBehaviour
	{
		public Button buttonPrefab;
		public Transform ordersHolder;

		private string _shown;

		void Update()
		{
			string shown = Describe();
			if (shown != _shown)
			{
				_shown = shown;
				Refresh();
			}
		}

		private string Describe()
		{
			// An empty string marks a board that is not ready; Refresh then only clears the
			// buttons.
			if (!AppUserOrderBoard.IsInstantiated() || !AppUserOrderBoard.Instance.HasData() || !SharedBoard.IsInstantiated() || !SharedBoard.Instance.HasData())
			{
				return "";
			}
			// The storage total is appended so that storage changes, which can change
			// CanDeliverOrder, also trigger a rebuild. The countdown seconds in the descriptions
			// make the view rebuild about once a second while a timer runs.
			return string.Join("|", AppUserOrderBoard.Instance.ActiveOrders.Select(order => Describe(order))) + "|" + BoardStorageManager.Instance.UserItems.Sum(i => i.Value.count);
		}

		private static string Describe(IOrderMessage order)
		{
			OrderMessage baseOrder = order.BaseOrder;
			string text = baseOrder.nameLocalizationKey + ": needs " + ItemList(baseOrder.ItemRequirements) + ", gives " + ItemList(baseOrder.ItemRewards);
			// Seconds left, e.g. assignedTime 1000, cooldown 60 and Now 1030 give 30 and the text
			// cooling down 30 s. Zero or less means the cooldown is over.
			long cooldown = baseOrder.assignedTime + baseOrder.cooldownDurationSeconds - TimeUtils.Now;
			long delivery = baseOrder.deliveryStartedTime + baseOrder.maturityDurationSeconds - TimeUtils.Now;
			if (cooldown > 0)
			{
				return text + ", cooling down " + cooldown + " s";
			}
			// A deliveryStartedTime of 0 means the order has not been delivered yet.
			if (baseOrder.deliveryStartedTime == 0)
			{
				return text + ", to deliver";
			}
			return text + (delivery > 0 ? ", delivered, done in " + delivery + " s" : ", done");
		}

		private void Refresh()
		{
			for (int i = ordersHolder.childCount - 1; i >= 0; i--)
			{
				Destroy(ordersHolder.GetChild(i).gameObject);
			}
			if (_shown == "")
			{
				return;
			}
			AppUserOrderBoard board = AppUserOrderBoard.Instance;
			foreach (AppOrderMessage order in board.ActiveOrders)
			{
				string hash = order.BaseOrder.hash;
				AddButton("Order" + hash, Describe(order)).interactable = false;
				// Tests the states in the same order as Describe, so the buttons match the label.
				if (order.BaseOrder.assignedTime + order.BaseOrder.cooldownDurationSeconds > TimeUtils.Now)
				{
					AddButton("SpeedUp" + hash, "Speed up: " + board.SpeedUpCost(order) + " gems").onClick.AddListener(() => board.SpeedUp(hash));
				}
				else if (order.BaseOrder.deliveryStartedTime == 0)
				{
					AddButton("Deliver" + hash, "Deliver").onClick.AddListener(() => board.Deliver(hash));
					if (!board.CanDeliverOrder(order))
					{
						AddButton("BuyMissing" + hash, "Buy the missing items: " + board.BuyMissingItemsCost(order) + " gems").onClick.AddListener(() => board.BuyMissingItems(hash));
					}
				}
				else
				{
					AddButton("Complete" + hash, "Complete").onClick.AddListener(() => board.Complete(hash));
				}
			}
		}

		private static string ItemList(ItemQuantityMessage[] items)
		{
			return string.Join(", ", items.Select(item => item.quantity + "x " + ItemName(item.itemId)));
		}

		private static string ItemName(int itemId)
		{
			// Fully qualified because inside this class ItemList names the static method above.
			// Unknown ids read as, for example, item 7 for id 7.
			IItemMessage item = Belsavel.Items.ItemList.Instance.LoadById(itemId);
			return item != null ? item.BaseItem.name : "item " + itemId;
		}

		private Button AddButton(string name, string label)
		{
			Button button = Instantiate(buttonPrefab.gameObject, ordersHolder).GetComponent<Button>();
			button.name = name;
			button.GetComponentInChildren<Text>().text = label;
			return button;
		}
	}
}

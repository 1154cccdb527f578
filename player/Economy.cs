// The Unity player's part: the prefabs of the gem shop, the energy store and the boosts' purchase popups, as their views look their children up.
using System.Collections.Generic;
using Belsavel.Game;
using Belsavel.Game.UI;
using Belsavel.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		static partial void RegisterEconomyPrefabs()
		{
			// Unlike the dialog keys, each key here passes its own name, so the landscape shop's
			// root is named "CurrencyShopDialogLandscape".
			RegisterNamedPrefab("CurrencyShopDialog", () => BuildCurrencyShopDialog("CurrencyShopDialog"));
			RegisterNamedPrefab("CurrencyShopDialogLandscape", () => BuildCurrencyShopDialog("CurrencyShopDialogLandscape"));
			// The sale flag decides only whether an "OriginalPrice" text exists. Both variants
			// otherwise build the same tree.
			RegisterNamedPrefab("CurrencyItemView", () => BuildCurrencyItemView("CurrencyItemView", false));
			RegisterNamedPrefab("CurrencySaleItemView", () => BuildCurrencyItemView("CurrencySaleItemView", true));
			RegisterNamedPrefab("GemsPurchasedDialog", BuildGemsPurchasedDialog);
			// Both energy keys build the same store and differ only in the title text.
			RegisterNamedPrefab("EnergyAskFriendDialog", () => BuildEnergyStoreDialog("EnergyAskFriendDialog", "Energy"));
			RegisterNamedPrefab("OutOfEnergyDialog", () => BuildEnergyStoreDialog("OutOfEnergyDialog", "Out of energy"));
			RegisterNamedPrefab("EnergyRefilledDialog", () => BuildNoticeDialog("EnergyRefilledDialog", "Energy refilled!"));
			RegisterNamedPrefab("InfiniteEnergyDialog", () => BuildNoticeDialog("InfiniteEnergyDialog", "Infinite energy is on!"));
			// The type argument picks the view component. The in-game key and its landscape key
			// share BoostInGamePurchaseView and get the extra gems text and shop button.
			RegisterNamedPrefab("BoostPreGamePurchaseView", () => BuildBoostPurchaseView<BoostPreGamePurchaseView>("BoostPreGamePurchaseView"));
			RegisterNamedPrefab("BoostInGamePurchaseView", () => BuildBoostPurchaseView<BoostInGamePurchaseView>("BoostInGamePurchaseView"));
			RegisterNamedPrefab("BoostInGamePurchaseViewLandscape", () => BuildBoostPurchaseView<BoostInGamePurchaseView>("BoostInGamePurchaseViewLandscape"));
		}

		// The gem shop: its packs in a grid (CurrencyShopView's collection view and layout) and a close button.
		private static GameObject BuildCurrencyShopDialog(string name)
		{
			GameObject dialog = EconomyDialog<Dialog>(name, "Gem shop");
			CurrencyShopView view = dialog.AddComponent<CurrencyShopView>();
			GameObject items = Child(dialog, "Items");
			GridLayoutGroup layout = items.AddComponent<GridLayoutGroup>();
			// Each pack in the grid gets a cell 180 wide and 260 tall.
			layout.cellSize = new Vector2(180f, 260f);
			Serialize(view, "_layout", layout);
			// The collection view and the grid layout sit on the same "Items" object, and both are
			// handed to CurrencyShopView.
			Serialize(view, "_collectionView", items.AddComponent<CollectionView>());
			EconomyButton(dialog, "CloseButton", "Close", view, "CancelPurchase");
			return dialog;
		}

		// A gem pack: its picture and banner, name, price (and the base price of a sale), gems and the buy button.
		private static GameObject BuildCurrencyItemView(string name, bool sale)
		{
			// The pack root has no Dialog or helper component. It is a RectTransform object
			// holding only the item view and its children.
			GameObject item = new GameObject(name, typeof(RectTransform));
			CurrencyItemView view = item.AddComponent<CurrencyItemView>();
			Serialize(view, "_itemImage", Child(item, "Image").AddComponent<Image>());
			Serialize(view, "_banner", Child(item, "Banner").AddComponent<Image>());
			Serialize(view, "_packageName", EconomyText(item, "Name", ""));
			if (sale)
			{
				Serialize(view, "_originalPrice", EconomyText(item, "OriginalPrice", ""));
			}
			Serialize(view, "_currentPrice", EconomyText(item, "Price", ""));
			Serialize(view, "_currencyAmount", EconomyText(item, "Amount", ""));
			EconomyButton(item, "BuyButton", "Buy", view, "OnBuyButtonPressed");
			return item;
		}

		// The message of gems bought (MessageViewController's view): the gems added, an OK that confirms and hides.
		private static GameObject BuildGemsPurchasedDialog()
		{
			GameObject dialog = EconomyDialog<Dialog>("GemsPurchasedDialog", "Gems purchased!");
			MessageView view = dialog.AddComponent<MessageView>();
			Serialize(view, "_messageText", EconomyText(dialog, "Message", ""));
			// OK first calls the view's positive handler, then the appended Dialog.Hide. Both
			// listeners are registered in that order.
			Button ok = EconomyButton(dialog, "OkButton", "OK", view, "ConfirmPositiveButtonPressed");
			Host.AddPersistentListener(ok.onClick, dialog.GetComponent<Dialog>(), "Hide");
			Serialize(view, "_positiveButton", ok);
			return dialog;
		}

		// The energy store: energy now, its lives, the time to the next, the refill with its gem cost, infinite energy, Facebook connect or ask friends, close.
		private static GameObject BuildEnergyStoreDialog(string name, string title)
		{
			GameObject dialog = EconomyDialog<Dialog>(name, title);
			EnergyStoreView view = dialog.AddComponent<EnergyStoreView>();
			Serialize(view, "_currentEnergyText", EconomyText(dialog, "Energy", ""));
			GameObject lives = Child(dialog, "Lives");
			List<Toggle> toggles = new List<Toggle>();
			// Five life toggles, Life1 to Life5, with no heart Animator, unlike the level lose
			// dialog.
			for (int i = 1; i <= 5; i++)
			{
				toggles.Add(Child(lives, "Life" + i).AddComponent<Toggle>());
			}
			Serialize(view, "_lives", toggles);
			Serialize(view, "_energyRefillText", EconomyText(dialog, "NextEnergy", ""));
			Serialize(view, "_energyCostText", EconomyText(dialog, "RefillCost", ""));
			EconomyButton(dialog, "RefillButton", "Refill", view, "ConfirmPurchase");
			EconomyButton(dialog, "InfiniteEnergyButton", "Infinite energy", view, "ConfirmInfiniteEnergyPurchase");
			GameObject askFriends = Child(dialog, "AskFriends");
			EconomyButton(askFriends, "AskFriendsButton", "Ask friends", view, "AskFriendsButtonPressed");
			Serialize(view, "_askFriendsView", askFriends);
			GameObject connect = Child(dialog, "FacebookConnect");
			EconomyButton(connect, "FacebookConnectButton", "Connect", view, "FacebookConnectButtonPressed");
			Serialize(view, "_fbConnectView", connect);
			// The reward group is nested inside the connect group, so the reward text sits under
			// the connect group too.
			GameObject reward = Child(connect, "Reward");
			Serialize(view, "_fbConnectRewardText", EconomyText(reward, "Gems", ""));
			Serialize(view, "_fbConnectRewardView", reward);
			EconomyButton(dialog, "CloseButton", "Close", view, "CancelPurchase");
			return dialog;
		}

		// A dialog that only tells something, with an OK that hides it.
		private static GameObject BuildNoticeDialog(string name, string message)
		{
			GameObject dialog = EconomyDialog<Dialog>(name, message);
			EconomyButton(dialog, "OkButton", "OK", dialog.GetComponent<Dialog>(), "Hide");
			return dialog;
		}

		// A boost's purchase popup next to its slot: name, description, gem cost, icon, buy; in a level also the gems and the shop.
		private static GameObject BuildBoostPurchaseView<T>(string name) where T : MonoBehaviour
		{
			// Popup passes the Dialog constraint of EconomyDialog. A null title skips the "Title"
			// label, so this popup has none.
			GameObject popup = EconomyDialog<Popup>(name, null);
			T view = popup.AddComponent<T>();
			GameObject mini = Child(popup, "MiniDialog");
			Serialize(view, "_miniDialog", mini);
			Serialize(view, "_boostName", EconomyText(mini, "Name", ""));
			Serialize(view, "_boostDescription", EconomyText(mini, "Description", ""));
			Serialize(view, "_boostIcon", Child(mini, "Icon").AddComponent<Image>());
			Serialize(view, "_boostCost", EconomyText(mini, "Cost", ""));
			EconomyButton(mini, "PurchaseButton", "Buy", view, "PurchaseButtonPressed");
			// The check runs on the built component. A BoostPreGamePurchaseView gets neither the
			// gems text nor the shop button.
			if (view is BoostInGamePurchaseView)
			{
				Serialize(view, "_currencyAmount", EconomyText(mini, "Gems", ""));
				EconomyButton(mini, "CurrencyButton", "Gems", view, "CurrencyButtonPressed");
			}
			// Close calls the Popup's Hide directly rather than a view method.
			EconomyButton(mini, "CloseButton", "Close", popup.GetComponent<Popup>(), "Hide");
			return popup;
		}

		private static GameObject EconomyDialog<T>(string name, string title) where T : Dialog
		{
			// Unlike View, this adds no ViewShowHideHelper. The root gets only the RectTransform
			// and the component T.
			GameObject dialog = new GameObject(name, typeof(RectTransform));
			dialog.AddComponent<T>();
			if (title != null)
			{
				Label(dialog, "Title", title);
			}
			return dialog;
		}

		private static FontController EconomyText(GameObject parent, string name, string text)
		{
			// The FontController is added to the same object that Label returns, alongside
			// whatever Label created there.
			return Label(parent, name, text).gameObject.AddComponent<FontController>();
		}

		private static Button EconomyButton(GameObject parent, string name, string text, Object target, string method)
		{
			Button button = ButtonChild(parent, name, text);
			// The listener gets no argument, so each economy button calls its target method with
			// none.
			Host.AddPersistentListener(button.onClick, target, method);
			return button;
		}
	}
}

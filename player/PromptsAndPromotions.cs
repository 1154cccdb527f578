// The Unity player's part: the push-permission pre-prompt and the cross-promotion: the full-screen promotion, the HUD's promotion icon and network menu.
using Belsavel.Ads;
using Belsavel.Ads.UI;
using Belsavel.Game.UI;
using Belsavel.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		/// <summary>
		/// Pairs each prefab name with the builder that makes it; WorldMapRootView is the map's HUD
		/// with the promotion controls added on top.
		/// </summary>
		private static void RegisterPromotionPrefabs()
		{
			RegisterNamedPrefab("PreAuthorizationDialog", BuildPreAuthorizationDialog);
			RegisterNamedPrefab("WorldMapRootView", () => WithPromotions(BuildWorldMapRootView()));
			RegisterNamedPrefab("FullScreenAdDialog", BuildFullScreenAdDialog);
			RegisterNamedPrefab("S8NetworkDialog", BuildS8NetworkDialog);
			RegisterNamedPrefab("S8NetworkRowView", BuildS8NetworkRowView);
		}

		private static GameObject BuildPreAuthorizationDialog()
		{
			GameObject dialog = View<Dialog>("PreAuthorizationDialog");
			PreAuthorizationView view = dialog.AddComponent<PreAuthorizationView>();
			Label(dialog, "Message", "Allow notifications to know when your lives are full?");
			// Allow calls AcceptNotifications and Not now calls CloseNotifications, both on the
			// same PreAuthorizationView.
			Press(dialog, "AllowButton", "Allow", view, "AcceptNotifications");
			Press(dialog, "CloseButton", "Not now", view, "CloseNotifications");
			return dialog;
		}

		// The map's HUD (player/Map.cs) with the promotion icon and the network menu's logo.
		private static GameObject WithPromotions(GameObject root)
		{
			// The promotion icon is a 100 by 100 picture at (560, 960), and its button calls
			// OnButtonPressed on an XPromoButton on the same object.
			GameObject icon = Picture(root, "XPromoButton", new Vector2(100f, 100f), new Vector2(560f, 960f), true);
			Host.AddPersistentListener(icon.AddComponent<Button>().onClick, icon.AddComponent<XPromoButton>(), "OnButtonPressed");
			// The network logo button sits lower, at (560, 240), with its 100 by 100 picture at
			// zero offset inside it.
			GameObject logo = RectChild(root, "S8LogoButton", new Vector2(100f, 100f), new Vector2(560f, 240f));
			Picture(logo, "Logo", new Vector2(100f, 100f), Vector2.zero, true);
			Host.AddPersistentListener(logo.AddComponent<Button>().onClick, logo.AddComponent<S8LogoButton>(), "OnClick");
			return root;
		}

		private static GameObject BuildFullScreenAdDialog()
		{
			GameObject dialog = View<Dialog>("FullScreenAdDialog");
			FullScreenPromotionAdsView view = dialog.AddComponent<FullScreenPromotionAdsView>();
			// The view receives its background, play button and close button by private field
			// name; the play button calls GoToApp on the view.
			Serialize(view, "_backgroundImage", Picture(dialog, "Background", null));
			Serialize(view, "_goToAdButton", Press(dialog, "GoToAdButton", "Play now", view, "GoToApp"));
			// Close hides the dialog through its Dialog component, not through the view.
			Button close = Press(dialog, "CloseButton", "Close", dialog.GetComponent<Dialog>(), "Hide");
			// The close button gets an Image of its own, and the Button's image property points at
			// it.
			close.image = close.gameObject.AddComponent<Image>();
			Serialize(view, "_closeButton", close);
			return dialog;
		}

		private static GameObject BuildS8NetworkDialog()
		{
			GameObject dialog = View<Dialog>("S8NetworkDialog");
			PromotionAdMenuView view = dialog.AddComponent<PromotionAdMenuView>();
			Label(dialog, "Title", "More games");
			GameObject table = Ui(dialog, "Games");
			// The scrolling table over Games and its Content child goes into _tableView, and each
			// row is 460 wide and 120 high.
			Serialize(view, "_tableView", ScrollingTable(table, Ui(table, "Content")));
			Serialize(view, "_cellSize", new Vector2(460f, 120f));
			Press(dialog, "CloseButton", "Close", dialog.GetComponent<Dialog>(), "Hide");
			return dialog;
		}

		private static GameObject BuildS8NetworkRowView()
		{
			// The row has no parent and stands as its own prefab; its icon, title, description and
			// install button reach the row view by field name.
			GameObject row = Ui(null, "S8NetworkRowView");
			PromotionAdMenuRowView view = row.AddComponent<PromotionAdMenuRowView>();
			Serialize(view, "_image", Picture(row, "Icon", null));
			Serialize(view, "_title", Font(row, "Title", ""));
			Serialize(view, "_description", Font(row, "Description", ""));
			Button install = Press(row, "InstallButton", "", view, "OnInstallButtonTapped");
			Serialize(view, "_installButton", install);
			// The install button's text is the first FontController found under it.
			Serialize(view, "_installButtonText", install.GetComponentInChildren<FontController>());
			return row;
		}
	}
}

// The Unity player's part: the push-permission pre-prompt and the cross-promotion dialogs.
using Belsavel.Game.UI;
using Belsavel.UI;
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		private static void RegisterPromotionPrefabs()
		{
			RegisterNamedPrefab("PreAuthorizationDialog", BuildPreAuthorizationDialog);
		}

		private static GameObject BuildPreAuthorizationDialog()
		{
			GameObject dialog = View<Dialog>("PreAuthorizationDialog");
			PreAuthorizationView view = dialog.AddComponent<PreAuthorizationView>();
			Label(dialog, "Message", "Allow notifications to know when your lives are full?");
			Press(dialog, "AllowButton", "Allow", view, "AcceptNotifications");
			Press(dialog, "CloseButton", "Not now", view, "CloseNotifications");
			return dialog;
		}
	}
}

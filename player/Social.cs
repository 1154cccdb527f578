// The Unity player's part: Facebook's account linkers and friends' models, Google Play's leaderboard and achievements, and the social, inbox, invite, connect and leaderboard dialogs.
using Belsavel.Ads;
using Belsavel.Core;
using Belsavel.Core.GameContext;
using Belsavel.Game;
using Belsavel.Game.UI;
using Belsavel.Levels;
using Belsavel.Puzzle;
using Belsavel.Social;
using Belsavel.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		/// <summary>
		/// GameScene and the loader prefab are registered again here under the names Register uses.
		/// Each builder wraps the base builder and adds to what it creates.
		/// </summary>
		static partial void RegisterSocialPrefabs()
		{
			// BuildGameScene runs first; the Facebook linkers and the social platform are then
			// added as separate top-level objects.
			Host.RegisterScene(GameScene, () =>
			{
				BuildGameScene();
				GameObject linkers = new GameObject("FacebookLinkers");
				linkers.AddComponent<FBLoginLinker>();
				linkers.AddComponent<FBLogoutLinker>();
				linkers.AddComponent<FBFriendUpdater>();
				SocialPlatform platform = new GameObject("SocialPlatform").AddComponent<SocialPlatform>();
				// Achievement ids are set under keys 1 and 3 in LevelAchievementIds and under keys
				// 3 and 9 in StarAchivementIds.
				platform.LeaderboardId = "leaderboard_levels";
				platform.LevelAchievementIds[1] = "achievement_level_1";
				platform.LevelAchievementIds[3] = "achievement_level_3";
				platform.StarAchivementIds[3] = "achievement_stars_3";
				platform.StarAchivementIds[9] = "achievement_stars_9";
			});
			// The loader builds in layers. BuildGameContextComponentLoader makes the base, the
			// services layer adds content packages and preloads, and this layer adds four user
			// models, each flagged optional.
			Host.RegisterPrefab("Prefabs/GameContextComponentLoader", () =>
			{
				GameObject loader = BuildServicesGameContextComponentLoader();
				Model<FacebookFriendsPlayingGame>(loader, "FacebookFriendsPlayingGame", CacheDataType.User).optional = true;
				Model<FacebookUserInfo>(loader, "FacebookUserInfo", CacheDataType.User).optional = true;
				Model<LevelsLeaderboard>(loader, "Leaderboard", CacheDataType.User).optional = true;
				Model<PromotionAds>(loader, "PromotionAds", CacheDataType.User).optional = true;
				return loader;
			});
			// The first orientation is empty, so each prefab comes in two names, such as
			// "InboxDialog" and "InboxDialogLandscape". Each foreach iteration gives the lambdas
			// their own copy of orientation.
			foreach (string orientation in new[] { "", "Landscape" })
			{
				RegisterNamedPrefab("InboxDialog" + orientation, () => BuildInboxDialog("InboxDialog" + orientation));
				RegisterNamedPrefab("InboxRow" + orientation, () => BuildInboxRow("InboxRow" + orientation));
				RegisterNamedPrefab("RequestLivesDialog" + orientation, () => BuildSocialDialog("RequestLivesDialog" + orientation, "Ask friends for lives", "Ask"));
				RegisterNamedPrefab("SendLivesDialog" + orientation, () => BuildSocialDialog("SendLivesDialog" + orientation, "Send lives to friends", "Send"));
				RegisterNamedPrefab("SocialRow" + orientation, () => BuildSocialRow("SocialRow" + orientation));
			}
			foreach (string orientation in new[] { "", "Landscape" })
			{
				// Each level dialog gets a leaderboard built inside it, and that leaderboard is
				// stored on the dialog's view. Both orientation names use the same dialog builder.
				RegisterNamedPrefab("LevelStartDialog" + orientation, () => WithLeaderboard(BuildLevelStartDialog(), dialog => dialog.GetComponent<LevelStartView>().leaderboardView = BuildLeaderboard(dialog)));
				RegisterNamedPrefab("LevelWinDialog" + orientation, () => WithLeaderboard(BuildLevelWinDialog(), dialog => dialog.GetComponent<LevelWinView>().leaderboardView = BuildLeaderboard(dialog)));
				RegisterNamedPrefab("LevelLoseDialog" + orientation, () => WithLeaderboard(BuildLevelLoseDialog(), dialog => dialog.GetComponent<LevelLoseView>().leaderboardView = BuildLeaderboard(dialog)));
				RegisterNamedPrefab("LeaderboardMe" + orientation, () => BuildLeaderboardItem("LeaderboardMe" + orientation, false));
				RegisterNamedPrefab("LeaderboardFriend" + orientation, () => BuildLeaderboardItem("LeaderboardFriend" + orientation, true));
			}
			RegisterNamedPrefab("FBLoginDialog", BuildFBLoginDialog);
			RegisterNamedPrefab("FBPersonalizedDialog", BuildFBPersonalizedDialog);
			RegisterNamedPrefab("InviteIntroDialog", BuildInviteIntroDialog);
			RegisterPromotionPrefabs();
		}

		// The level dialogs (player/Dialogs.cs) with the friends' leaderboard their views set up.
		private static GameObject WithLeaderboard(GameObject dialog, System.Action<GameObject> add)
		{
			// Running the setup as a callback and returning the dialog lets the registration
			// lambdas above stay single expressions.
			add(dialog);
			return dialog;
		}

		private static LevelsLeaderboardView BuildLeaderboard(GameObject dialog)
		{
			GameObject leaderboard = Ui(dialog, "Leaderboard");
			LevelsLeaderboardView view = leaderboard.AddComponent<LevelsLeaderboardView>();
			GameObject scores = Ui(leaderboard, "Scores");
			// The scores object serves as both the leaderboard's container and its collection view
			// host.
			Serialize(view, "_leaderboardView", scores);
			Serialize(view, "_collectionView", scores.AddComponent<CollectionView>());
			GridLayoutGroup layout = scores.AddComponent<GridLayoutGroup>();
			// Leaderboard entries are laid out at 120 by 160 units.
			layout.cellSize = new Vector2(120, 160);
			Serialize(view, "_layout", layout);
			GameObject connect = Ui(leaderboard, "FBConnect");
			// The connect and invite parts are passed to the view as whole objects, each with its
			// own button wired to the view.
			Press(connect, "LeaderboardConnectButton", "Connect to see your friends' scores", view, "FBConnectButtonPressed");
			Serialize(view, "_fbConnectView", connect);
			GameObject invite = Ui(leaderboard, "FBInvite");
			Press(invite, "LeaderboardInviteButton", "Invite", view, "FBInviteButtonPressed");
			Serialize(view, "_fbInviteView", invite);
			return view;
		}

		private static GameObject BuildLeaderboardItem(string name, bool giftButton)
		{
			GameObject item = Ui(null, name);
			LevelsLeaderboardItemView view = item.AddComponent<LevelsLeaderboardItemView>();
			Serialize(view, "_image", Picture(item, "Picture", null));
			Serialize(view, "_place", Font(item, "Place", ""));
			Serialize(view, "_name", Font(item, "Name", ""));
			Serialize(view, "_score", Font(item, "Score", ""));
			// Only the friend item gets a gift button wired to SendGift; the player's own item
			// ("LeaderboardMe") has none.
			if (giftButton)
			{
				Serialize(view, "_giftButton", Press(item, "GiftButton", "Send a life", view, "SendGift"));
			}
			return item;
		}

		private static GameObject BuildInboxDialog(string name)
		{
			GameObject dialog = View<Dialog>(name);
			PuzzleInboxView view = dialog.AddComponent<PuzzleInboxView>();
			Label(dialog, "Title", "Inbox");
			GameObject data = Ui(dialog, "Messages");
			Serialize(view, "_dataView", data);
			Serialize(view, "_collectionView", data.AddComponent<CollectionView>());
			// Inbox rows are laid out at 460 by 120 units.
			GridLayoutGroup layout = data.AddComponent<GridLayoutGroup>();
			layout.cellSize = new Vector2(460, 120);
			Serialize(view, "_layout", layout);
			GameObject noData = Ui(dialog, "NoMessages");
			Label(noData, "Message", "No messages");
			// The "No messages" object is the view's empty-state view, separate from the messages
			// grid.
			Serialize(view, "_noDataView", noData);
			Press(dialog, "AskForLivesButton", "Ask for lives", view, "OnAskForLivesButtonTapped");
			Press(dialog, "SendLivesButton", "Send lives", view, "OnSendLivesButtonTapped");
			// Of the three action buttons, only the invite button is also stored on the view; the
			// ask and send buttons are wired but not serialized.
			Serialize(view, "_inviteButton", Press(dialog, "InviteButton", "Invite", view, "OnInviteFriendButtonTapped"));
			// The inbox close button calls the Dialog's Hide rather than a method on the inbox
			// view.
			Press(dialog, "CloseButton", "Close", dialog.GetComponent<Dialog>(), "Hide");
			return dialog;
		}

		private static GameObject BuildInboxRow(string name)
		{
			GameObject row = Ui(null, name);
			PuzzleInboxRowView view = row.AddComponent<PuzzleInboxRowView>();
			Serialize(view, "_image", Picture(row, "Picture", null));
			Serialize(view, "_text", Font(row, "Text", ""));
			// A row gets both the accept-and-send and the accept-request buttons, each stored on
			// the view and wired to its own handler.
			Serialize(view, "_acceptAndSendButton", Press(row, "AcceptAndSendButton", "Accept", view, "OnAcceptAndSendButtonTapped"));
			Serialize(view, "_acceptRequestButton", Press(row, "AcceptRequestButton", "Help", view, "OnAcceptRequestButtonTapped"));
			return row;
		}

		/// <summary>
		/// One builder serves both the request-lives and send-lives dialogs. Only the name, title
		/// and send button caption differ between them.
		/// </summary>
		private static GameObject BuildSocialDialog(string name, string title, string send)
		{
			GameObject dialog = View<Dialog>(name);
			PuzzleSocialView view = dialog.AddComponent<PuzzleSocialView>();
			Label(dialog, "Title", title);
			GameObject data = Ui(dialog, "Friends");
			Serialize(view, "_dataView", data);
			Serialize(view, "_collectionView", data.AddComponent<CollectionView>());
			GridLayoutGroup layout = data.AddComponent<GridLayoutGroup>();
			// Friend rows are laid out at 460 by 100 units, slightly shorter than inbox rows.
			layout.cellSize = new Vector2(460, 100);
			Serialize(view, "_layout", layout);
			GameObject noData = Ui(dialog, "NoFriends");
			Label(noData, "Message", "No friends to choose");
			Serialize(view, "_noDataView", noData);
			Toggle selectAll = Ui(dialog, "SelectAllToggle").AddComponent<Toggle>();
			// The select-all toggle's onValueChanged is bound by name to OnSelectAllTapped, and
			// the toggle is also stored on the view.
			Host.AddPersistentListener(selectAll.onValueChanged, view, "OnSelectAllTapped");
			Serialize(view, "_selectAllToggle", selectAll);
			Serialize(view, "_sendButton", Press(dialog, "SendButton", send, view, "OnSendButtonTapped"));
			Press(dialog, "InviteButton", "Invite", view, "OnInviteButtonTapped");
			Press(dialog, "CloseButton", "Close", dialog.GetComponent<Dialog>(), "Hide");
			return dialog;
		}

		private static GameObject BuildSocialRow(string name)
		{
			GameObject row = Ui(null, name);
			PuzzleSocialRowView view = row.AddComponent<PuzzleSocialRowView>();
			Serialize(view, "_image", Picture(row, "Picture", null));
			Serialize(view, "_friendName", Font(row, "Name", ""));
			Toggle checkbox = Ui(row, "Checkbox").AddComponent<Toggle>();
			// Each row's checkbox reports changes to OnCheckboxSelected.
			Host.AddPersistentListener(checkbox.onValueChanged, view, "OnCheckboxSelected");
			Serialize(view, "_checkbox", checkbox);
			return row;
		}

		private static GameObject BuildFBLoginDialog()
		{
			GameObject dialog = View<Dialog>("FBLoginDialog");
			FBLoginView view = dialog.AddComponent<FBLoginView>();
			Label(dialog, "Message", "Connect to Facebook to play with your friends!");
			GameObject reward = Ui(dialog, "Reward");
			Serialize(view, "_rewardView", reward);
			Serialize(view, "_rewardText", Font(reward, "Amount", ""));
			Press(dialog, "ConnectButton", "Connect", view, "OnFBLoginButtonPressed");
			// The login dialog's close button calls the view's OnClosePressed instead of
			// Dialog.Hide.
			Press(dialog, "CloseButton", "Close", view, "OnClosePressed");
			return dialog;
		}

		private static GameObject BuildFBPersonalizedDialog()
		{
			GameObject dialog = View<Dialog>("FBPersonalizedDialog");
			FBPersonalizedDialogView view = dialog.AddComponent<FBPersonalizedDialogView>();
			// The view is handed the Dialog on its own object, so it can reach the dialog
			// directly.
			Serialize(view, "_dialog", dialog.GetComponent<Dialog>());
			Serialize(view, "_friendImage", Picture(dialog, "FriendPicture", null));
			// The dialog holds two alternative views, before and after connecting. The before view
			// contains the reward, and each has its own message.
			GameObject before = Ui(dialog, "BeforeConnect");
			Serialize(view, "_beforeConnectView", before);
			Serialize(view, "_beforeConnectText", Font(before, "Message", ""));
			GameObject reward = Ui(before, "Reward");
			Serialize(view, "_beforeConnectRewardView", reward);
			Serialize(view, "_beforeConnectRewardText", Font(reward, "Amount", ""));
			Press(before, "ConnectButton", "Connect", view, "OnFBLoginButtonPressed");
			GameObject after = Ui(dialog, "AfterConnect");
			Serialize(view, "_afterConnectView", after);
			Serialize(view, "_afterConnectText", Font(after, "Message", ""));
			Press(after, "SendGiftButton", "Send", view, "OnSendGiftPressed");
			// The close button sits on the dialog itself, outside both the before and after views,
			// so it is present in either state.
			Press(dialog, "CloseButton", "Close", view, "OnClosePressed");
			return dialog;
		}

		private static GameObject BuildInviteIntroDialog()
		{
			GameObject dialog = View<Dialog>("InviteIntroDialog");
			InviteIntroDialogView view = dialog.AddComponent<InviteIntroDialogView>();
			Label(dialog, "Message", "Invite your friends to play!");
			Press(dialog, "InviteButton", "Invite", view, "OnInviteButtonTapped");
			// The invite intro closes through Dialog.Hide, while its invite button goes to the
			// view.
			Press(dialog, "CloseButton", "Close", dialog.GetComponent<Dialog>(), "Hide");
			return dialog;
		}
	}
}

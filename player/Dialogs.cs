// The Unity player's part: the dialogs, popups and HUD root views the game loads by name, the sounds it plays, and the debug build's panel.
using System;
using System.Collections;
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Core.ChangeEvents;
using Belsavel.Game;
using Belsavel.Game.UI;
using Belsavel.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		// The sound files the code plays by name; the build ships them in Resources.
		private static readonly string[] Sounds =
		{
			"bg_worldmap", "bg_mode_recipe", "bg_mode_fishing", "bg_mode_drop", "bg_mode_boss", "bg_level_win", "bg_level_lose", "bg_level_bonus",
			"sfx_score_star", "sfx_resources_low", "sfx_level_progress", "sfx_level_lasthurrah", "sfx_boss_cold", "sfx_wind_light", "sfx_wind_heavy",
			"sfx_swap_valid", "sfx_swap_invalid", "sfx_match_1", "sfx_match_2", "sfx_match_3", "sfx_match_4", "sfx_piece_drop", "sfx_board_shuffle",
			"sfx_specialpiece_create", "sfx_specialpiece_activate", "sfx_goalpiece_collect", "sfx_goal_collect_fish", "sfx_goal_collect_drop",
			"sfx_blaster_activate", "sfx_typedestroyer_activate", "sfx_piece_typedestroyer_activate", "sfx_piece_crossblaster_activate",
			"sfx_boost_typedestroyer_activate", "sfx_chargeable_activate", "sfx_chargeables_activated", "sfx_firework_launch", "sfx_firework_hit",
			"sfx_firework_armed", "sfx_spreadable_hit", "sfx_spreadable_spread", "sfx_spreadable_plus_spread", "sfx_spreadable_plus_hit",
			"sfx_splitter_hit", "sfx_splitter_collect", "sfx_wall_hit", "sfx_trapped_hit", "sfx_glass_hit", "sfx_lock_break", "sfx_chain_break",
			"sfx_breakable_hit", "sfx_deadweight_break", "sfx_pinata_scatter", "sfx_pinata_fill", "sfx_critter_reinforcing", "sfx_critter_flying",
			"sfx_critter_dying", "sfx_critter_crying", "sfx_conveyorbelt_move_piece", "sfx_BigTextGood", "sfx_BigTextGreat", "sfx_BigTextAmazing"
		};

		// The popups that pass over the board: the big words of a cascade and those of a level nearing its end.
		private static readonly Dictionary<string, string> FlavorTexts = new Dictionary<string, string>
		{
			{ "EndGameTextYouWin", "You win!" }, { "EndGameTextFiveMoves", "5 moves left!" }, { "EndGameTextNoMatches", "No more matches!" }, { "EndGameTextFrozenFrenzy", "Frozen frenzy!" },
			{ "BigTextGood", "Good!" }, { "BigTextGreat", "Great!" }, { "BigTextAmazing", "Amazing!" }
		};

		static partial void RegisterDialogPrefabs()
		{
			// Each sound is registered under its name plus ".wav", for example "sfx_match_1"
			// becomes "sfx_match_1.wav". The asset is a bare AudioClip whose only set property is
			// that same name.
			foreach (string sound in Sounds)
			{
				RegisterNamedAsset(sound + ".wav", new AudioClip { name = sound + ".wav" });
			}
			// The empty string and "Landscape" give two keys per dialog, for example
			// "LevelStartDialog" and "LevelStartDialogLandscape". Both keys use the same builder,
			// so both produce the same tree, and its root name never carries the orientation
			// suffix.
			foreach (string orientation in new[] { "", "Landscape" })
			{
				RegisterNamedPrefab("LevelStartDialog" + orientation, BuildLevelStartDialog);
				RegisterNamedPrefab("LevelWinDialog" + orientation, BuildLevelWinDialog);
				RegisterNamedPrefab("LevelLoseDialog" + orientation, BuildLevelLoseDialog);
			}
			RegisterNamedPrefab("LevelLoseUpsellDialog", BuildLevelLoseUpsellDialog);
			RegisterNamedPrefab("PenguinPostGameLose", BuildPenguinPostGameLose);
			RegisterNamedPrefab("LevelPauseDialog", BuildLevelPauseDialog);
			RegisterNamedPrefab("ExitLevelConfirmationDialog", BuildExitLevelConfirmationDialog);
			RegisterNamedPrefab("SettingsDialog", BuildSettingsDialog);
			RegisterNamedPrefab("HelpFAQDialog", BuildHelpFAQDialog);
			RegisterNamedPrefab("MessageDialog", BuildMessageDialog);
			RegisterNamedPrefab("ProcessingViewDialog", BuildProcessingViewDialog);
			RegisterNamedPrefab("LoadingFullScreenDialog", BuildLoadingFullScreenDialog);
			RegisterNamedPrefab("GameStartSlider", BuildGameStartSlider);
			// Both root view keys share one builder, so the "-Landscape" key also yields a root
			// named "PuzzleRootView".
			RegisterNamedPrefab("PuzzleRootView", BuildPuzzleRootView);
			RegisterNamedPrefab("PuzzleRootView-Landscape", BuildPuzzleRootView);
			RegisterNamedPrefab("PuzzleRecipeView", BuildPuzzleRecipeView);
			// With a null parent and a null sprite name, Picture returns a root object holding
			// only an Image with no sprite.
			RegisterNamedPrefab("FlyingTileImage", () => Picture(null, "FlyingTileImage", null).gameObject);
			RegisterNamedPrefab("PuzzleBoostView", BuildPuzzleBoostView);
			// Each pass of a C# foreach gets its own iteration variable, so every lambda keeps its
			// own key and text. "BigTextGood" always builds a popup reading "Good!", even though
			// the lambdas run later.
			foreach (KeyValuePair<string, string> flavor in FlavorTexts)
			{
				RegisterNamedPrefab(flavor.Key, () => BuildFlavorText(flavor.Key, flavor.Value));
			}
			// The same per-iteration capture gives each key its own character, for example
			// "YetiPostGameWin" builds with "Yeti". The root name is rebuilt from that captured
			// value.
			foreach (string character in new[] { "Penguin", "Cat", "Yeti", "Walrus" })
			{
				RegisterNamedPrefab(character + "PostGameWin", () => BuildPostGameWin(character));
			}
		}

		// A debug build's panel over the game: unlock every level, change the server environment, force a sync or connection error.
		static partial void BuildDebugPanel(GameObject canvas)
		{
			// Outside debug builds nothing is added to the canvas. The panel and its
			// AppDebugActions exist only when Debug.isDebugBuild is true.
			if (!Debug.isDebugBuild)
			{
				return;
			}
			GameObject panel = Ui(canvas, "DebugPanel");
			AppDebugActions actions = panel.AddComponent<AppDebugActions>();
			Press(panel, "UnlockLevelsButton", "Unlock levels", actions, "UnlockLevels");
			Press(panel, "ChangeEnvironmentButton", "Environment", actions, "ChageEnvironmentButtonPressed");
			Press(panel, "SyncErrorButton", "Sync error", ChangeEventController.Instance, "DebugForceSyncError");
			// This button's target is the ConnectionErrorHandler component on the object that
			// Host.BuildPrefab returns from the factory. Its target is not a component of the
			// panel.
			Press(panel, "ConnectionErrorButton", "Connection error", Host.BuildPrefab(() => new GameObject("ConnectionErrorHandler", typeof(ConnectionErrorHandler))).GetComponent<ConnectionErrorHandler>(), "DebugConnectionError");
		}

		private static GameObject BuildLevelStartDialog()
		{
			GameObject dialog = View<Dialog>("LevelStartDialog");
			LevelStartView view = dialog.AddComponent<LevelStartView>();
			Serialize(view, "_headerText", Font(dialog, "Header", "Level"));
			Serialize(view, "_levelDescriptionText", Font(dialog, "Description", ""));
			// Picture gives the icon a one-pixel sprite that carries only the file name as its
			// name.
			Serialize(view, "_levelIconImage", Picture(dialog, "LevelIcon", "dialog_avatar_penguin.png"));
			Serialize(view, "_starImages", StarImages(dialog));
			// The replay group starts inactive, so its toggle is hidden until something
			// reactivates the group. Both the toggle and the group are handed to the view, so it
			// can read the toggle and show the group.
			GameObject replay = Ui(dialog, "Replay");
			replay.SetActive(false);
			Toggle replayToggle = Switch(replay, "ReplayToggle", view, "ReplayToggled");
			Serialize(view, "_replayToggle", replayToggle);
			Serialize(view, "_replayParentObject", replay);
			Serialize(view, "boostsHolder", Ui(dialog, "Boosts"));
			Press(dialog, "PlayButton", "Play", view, "LevelStartButtonPressed");
			// Close calls Hide on the Dialog component directly, not a method of LevelStartView.
			Press(dialog, "CloseButton", "Close", dialog.GetComponent<Dialog>(), "Hide");
			return dialog;
		}

		private static GameObject BuildLevelPauseDialog()
		{
			GameObject dialog = View<Dialog>("LevelPauseDialog");
			PauseView view = dialog.AddComponent<PauseView>();
			Serialize(view, "_levelLabel", Font(dialog, "Level", ""));
			Press(dialog, "ResumeButton", "Resume", dialog.GetComponent<Dialog>(), "Hide");
			// Replay and Exit call the same ExitLevelAction. Only the argument differs: true for
			// Replay, false for Exit.
			Press(dialog, "ReplayButton", "Replay", view, "ExitLevelAction", true);
			Press(dialog, "ExitButton", "Exit", view, "ExitLevelAction", false);
			return dialog;
		}

		private static GameObject BuildExitLevelConfirmationDialog()
		{
			GameObject dialog = View<Dialog>("ExitLevelConfirmationDialog");
			GenericConfirmationView view = dialog.AddComponent<GenericConfirmationView>();
			Label(dialog, "Message", "Leave the level? You will lose a life.");
			Press(dialog, "YesButton", "Yes", view, "ConfirmPositive");
			Press(dialog, "NoButton", "No", view, "ConfirmNegative");
			return dialog;
		}

		private static GameObject BuildLevelWinDialog()
		{
			GameObject dialog = View<Dialog>("LevelWinDialog");
			LevelWinView view = dialog.AddComponent<LevelWinView>();
			Serialize(view, "_levelNumberText", Font(dialog, "Level", "Level"));
			Serialize(view, "_scoreText", Font(dialog, "Score", "0"));
			// This dialog gets an empty star array, so LevelWinView holds zero star images here.
			// LevelStartDialog, by contrast, gets three from StarImages.
			Serialize(view, "_starImages", new Image[0]);
			Serialize(view, "_animationPlaceholder", Ui(dialog, "Animation"));
			GameObject replayKit = Ui(dialog, "ReplayKit");
			Press(replayKit, "ReplayKitButton", "Watch", view, "OnClickReplayKit");
			Serialize(view, "_replayKitObject", replayKit);
			Press(dialog, "NextButton", "Next", view, "OnNextClick");
			Press(dialog, "ReplayButton", "Replay", view, "OnClickReplay");
			return dialog;
		}

		private static GameObject BuildPostGameWin(string character)
		{
			// The three star objects are set straight on the public fields star0 to star2. Their
			// child names count from 1, so star0 is "Star1".
			GameObject win = Ui(null, character + "PostGameWin");
			PostGameWin stars = win.AddComponent<PostGameWin>();
			stars.star0 = Picture(win, "Star1", "star.png").gameObject;
			stars.star1 = Picture(win, "Star2", "star.png").gameObject;
			stars.star2 = Picture(win, "Star3", "star.png").gameObject;
			return win;
		}

		private static GameObject BuildLevelLoseDialog()
		{
			GameObject dialog = View<Dialog>("LevelLoseDialog");
			LevelLoseView view = dialog.AddComponent<LevelLoseView>();
			Serialize(view, "_levelNumberText", Font(dialog, "Level", "Level"));
			Label(dialog, "Message", "Out of moves!");
			Serialize(view, "_character", Picture(dialog, "Character", "character_penguin_sad.png"));
			List<Toggle> lives = new List<Toggle>();
			GameObject hearts = Ui(dialog, "Lives");
			// Five hearts are built, named Life1 to Life5. Each is a Toggle with a child "Heart"
			// Animator that has the states "Full" and "LoseHeart", and the list keeps that order.
			for (int i = 1; i <= 5; i++)
			{
				Toggle life = Ui(hearts, "Life" + i).AddComponent<Toggle>();
				Animator heart = Ui(life.gameObject, "Heart").AddComponent<Animator>();
				Host.AddAnimatorState(heart, "Full");
				Host.AddAnimatorState(heart, "LoseHeart");
				lives.Add(life);
			}
			Serialize(view, "_lives", lives);
			GameObject replayKit = Ui(dialog, "ReplayKit");
			Press(replayKit, "ReplayKitButton", "Watch", view, "OnClickReplayKit");
			Serialize(view, "_replayKitObject", replayKit);
			Press(dialog, "ReplayButton", "Replay", view, "ReplayButtonPressed");
			Press(dialog, "GiveUpButton", "Map", view, "GiveUpButtonPressed");
			return dialog;
		}

		private static GameObject BuildLevelLoseUpsellDialog()
		{
			GameObject dialog = View<Dialog>("LevelLoseUpsellDialog");
			LevelLoseUpsellView view = dialog.AddComponent<LevelLoseUpsellView>();
			Serialize(view, "_closeToWinText", Font(dialog, "CloseToWin", ""));
			Serialize(view, "_animationPlaceholder", Ui(dialog, "Animation"));
			Serialize(view, "_particles", Ui(dialog, "Particles"));
			// The plain and the Facebook offer are each built as their own subtree. Each has its
			// own amount and cost texts, and each is handed to the view under its own field. Both
			// stay active as built.
			GameObject plain = Ui(dialog, "Moves");
			Label(plain, "Message", "+5 moves");
			Serialize(view, "_boostAmountText", Font(plain, "Amount", ""));
			Serialize(view, "_boostCostText", Font(plain, "Cost", ""));
			Press(plain, "BoostButton", "Play on", view, "BoostButtonPressed");
			Serialize(view, "_nonFacebookView", plain);
			GameObject facebook = Ui(dialog, "FacebookMoves");
			Serialize(view, "_fbBoostAmountText", Font(facebook, "Amount", ""));
			Serialize(view, "_fbBoostCostText", Font(facebook, "Cost", ""));
			Serialize(view, "_fbGemBonusText", Font(facebook, "GemBonus", ""));
			Press(facebook, "FacebookBoostButton", "Connect", view, "UpsellFacebookConnectButtonPressed");
			Serialize(view, "_facebookView", facebook);
			Serialize(view, "_currencyAmount", Font(dialog, "Gems", ""));
			Press(dialog, "CurrencyButton", "+", view, "CurrencyShopButtonPressed");
			Press(dialog, "GiveUpButton", "Give up", view, "GiveUpButtonPressed");
			return dialog;
		}

		private static GameObject BuildPenguinPostGameLose()
		{
			GameObject penguin = Ui(null, "PenguinPostGameLose");
			Animator animator = penguin.AddComponent<Animator>();
			// The three states are added in this order to the one Animator on the root. It is a
			// bare UI object with no view component.
			foreach (string state in new[] { "PenguinPostGameLoseIdle", "PenguinPostGameLoseAccept", "PenguinPostGameLoseDecline" })
			{
				Host.AddAnimatorState(animator, state);
			}
			return penguin;
		}

		private static GameObject BuildSettingsDialog()
		{
			GameObject dialog = View<Dialog>("SettingsDialog");
			SettingsView view = dialog.AddComponent<SettingsView>();
			Label(dialog, "Title", "Settings");
			// Each Switch starts on and calls the view's handler when its value changes. The
			// toggle is also handed back to the view.
			Serialize(view, "_soundsToggle", Switch(dialog, "SoundsToggle", view, "SoundsToggled"));
			Serialize(view, "_musicToggle", Switch(dialog, "MusicToggle", view, "MusicToggled"));
			Serialize(view, "_notificationsToggle", Switch(dialog, "NotificationsToggle", view, "NotificationsToggled"));
			Serialize(view, "_hintsToggle", Switch(dialog, "HintsToggle", view, "HintsToggled"));
			// The Google Play and Game Center buttons share SocialPlatformButtonPressed. Each
			// button is still handed to the view separately, so it can tell them apart by object.
			Serialize(view, "_googlePlayButton", Press(dialog, "GooglePlayButton", "Google Play", view, "SocialPlatformButtonPressed"));
			Serialize(view, "_googlePlayLogoutButton", Press(dialog, "GooglePlayLogoutButton", "Sign out", view, "SocialPlatformLogoutButtonPressed"));
			Serialize(view, "_gameCenterButton", Press(dialog, "GameCenterButton", "Game Center", view, "SocialPlatformButtonPressed"));
			Serialize(view, "_fbConnectButton", Press(dialog, "FacebookConnectButton", "Connect", view, "FacebookConnectButtonPressed"));
			Serialize(view, "_fbDisconnectButton", Press(dialog, "FacebookDisconnectButton", "Disconnect", view, "FacebookDisconnectButtonPressed"));
			Press(dialog, "HelpButton", "Help", view, "HelpFaqPressed");
			Press(dialog, "CloseButton", "Close", dialog.GetComponent<Dialog>(), "Hide");
			Serialize(view, "_userId", Font(dialog, "UserId", ""));
			Serialize(view, "_versionText", Font(dialog, "Version", ""));
			return dialog;
		}

		private static GameObject BuildHelpFAQDialog()
		{
			GameObject dialog = View<Dialog>("HelpFAQDialog");
			FAQView view = dialog.AddComponent<FAQView>();
			Label(dialog, "Title", "Help");
			Press(dialog, "HelpButton", "Help center", view, "OpenHelpURL");
			Press(dialog, "TermsButton", "Terms of service", view, "OpenTOSURL");
			Press(dialog, "PrivacyButton", "Privacy policy", view, "OpenPrivacyURL");
			Press(dialog, "CloseButton", "Close", dialog.GetComponent<Dialog>(), "Hide");
			return dialog;
		}

		private static GameObject BuildMessageDialog()
		{
			GameObject dialog = View<Dialog>("MessageDialog");
			Dialog hide = dialog.GetComponent<Dialog>();
			MessageView view = dialog.AddComponent<MessageView>();
			Serialize(view, "_headerText", Font(dialog, "Header", ""));
			Serialize(view, "_messageText", Font(dialog, "Message", ""));
			// Each button here gets two listeners. Press first adds the view's handler, and the
			// next line appends Dialog.Hide, so the handler is registered before the hide.
			Button positive = Press(dialog, "PositiveButton", "OK", view, "ConfirmPositiveButtonPressed");
			Host.AddPersistentListener(positive.onClick, hide, "Hide");
			Serialize(view, "_positiveButton", positive);
			Serialize(view, "_positiveButtonText", positive.GetComponentInChildren<FontController>());
			Button negative = Press(dialog, "NegativeButton", "Cancel", view, "ConfirmNegativeButtonPressed");
			Host.AddPersistentListener(negative.onClick, hide, "Hide");
			Serialize(view, "_negativeButtonText", negative.GetComponentInChildren<FontController>());
			// The negative button starts inactive, though its label text is already handed to the
			// view.
			negative.gameObject.SetActive(false);
			// Close runs the same negative handler as Cancel, then hides the dialog too.
			Button close = Press(dialog, "CloseButton", "Close", view, "ConfirmNegativeButtonPressed");
			Host.AddPersistentListener(close.onClick, hide, "Hide");
			Serialize(view, "_closeButton", close);
			return dialog;
		}

		private static GameObject BuildProcessingViewDialog()
		{
			GameObject dialog = View<Dialog>("ProcessingViewDialog");
			Label(dialog, "Message", "Processing...");
			return dialog;
		}

		private static GameObject BuildLoadingFullScreenDialog()
		{
			// This is a Popup rather than a Dialog. Its Image is created with no sprite.
			GameObject popup = View<Popup>("LoadingFullScreenDialog");
			LoadingFullScreenView view = popup.AddComponent<LoadingFullScreenView>();
			Serialize(view, "_image", Picture(popup, "Image", null));
			Label(popup, "Message", "Loading...");
			return popup;
		}

		private static GameObject BuildGameStartSlider()
		{
			GameObject popup = View<Popup>("GameStartSlider");
			GameStartSliderView view = popup.AddComponent<GameStartSliderView>();
			Serialize(view, "_sliderText", Font(popup, "Text", ""));
			Serialize(view, "_characterImage", Picture(popup, "Character", null));
			// SlideThrough must come after View<Popup>. Its Awake looks up the ViewShowHideHelper
			// on the same object, and View has already added it. Added to an object without the
			// helper, that lookup returns null and Subscribe throws.
			popup.AddComponent<SlideThrough>();
			return popup;
		}

		private static GameObject BuildFlavorText(string name, string text)
		{
			// Each flavor popup's root name is its registry key, and its "Message" label holds the
			// shown text.
			GameObject popup = View<Popup>(name);
			Label(popup, "Message", text);
			popup.AddComponent<SlideThrough>();
			return popup;
		}

		private static GameObject BuildPuzzleRootView()
		{
			GameObject root = View<RootView>("PuzzleRootView");
			PuzzleView view = root.AddComponent<PuzzleView>();
			Serialize(view, "_scoreText", Font(root, "Score", ""));
			Serialize(view, "_movesText", Font(root, "Moves", ""));
			// The three stars are named Star1 to Star3 and set off here, so a new root view shows
			// no star.
			Toggle[] stars = new Toggle[3];
			for (int i = 0; i < stars.Length; i++)
			{
				stars[i] = Ui(root, "Star" + (i + 1)).AddComponent<Toggle>();
				stars[i].isOn = false;
			}
			Serialize(view, "_stars", stars);
			Serialize(view, "_recipeGridHolder", Ui(root, "Goals"));
			Serialize(view, "_bossHitpointsText", Font(root, "BossHitpoints", ""));
			// The boss bar is a Slider added to a plain UI child. It has no handle or fill
			// objects.
			Serialize(view, "_bossHitpointsBar", Ui(root, "BossHitpointsBar").AddComponent<Slider>());
			Serialize(view, "_character", Ui(root, "Character"));
			Serialize(view, "_characterPlatform", Picture(root, "CharacterPlatform", null));
			GameObject recording = Ui(root, "Recording");
			Label(recording, "Label", "REC");
			Serialize(view, "_replayKitRecordingIcon", recording);
			Serialize(view, "_progressBarSpeed", 10f);
			// boostsHolder is assigned directly as a field. The other references in this builder
			// go through Serialize by name.
			view.boostsHolder = Ui(root, "Boosts");
			Serialize(view, "_pauseButton", Press(root, "PauseButton", "Pause", view, "PauseButtonPressed"));
			// The Win and Lose buttons exist only in debug builds, on an AppDebugActions added to
			// the root. Win passes the argument false, and Lose passes none.
			if (Debug.isDebugBuild)
			{
				AppDebugActions actions = root.AddComponent<AppDebugActions>();
				Press(root, "WinButton", "Win", actions, "WinButtonPressed", false);
				Press(root, "LoseButton", "Lose", actions, "LoseButtonPressed");
			}
			return root;
		}

		private static GameObject BuildPuzzleRecipeView()
		{
			GameObject goal = Ui(null, "PuzzleRecipeView");
			PuzzleRecipeView view = goal.AddComponent<PuzzleRecipeView>();
			// ingredientImage is set directly, while the amount text and the checkbox image go
			// through Serialize.
			view.ingredientImage = Picture(goal, "Ingredient", null);
			Serialize(view, "_ingredientAmount", Font(goal, "Amount", ""));
			Serialize(view, "_ingredientCheckbox", Picture(goal, "Done", null));
			return goal;
		}

		private static GameObject BuildPuzzleBoostView()
		{
			GameObject boost = Ui(null, "PuzzleBoostView");
			PuzzleBoostView view = boost.AddComponent<PuzzleBoostView>();
			Serialize(view, "_iconImage", Picture(boost, "Icon", null));
			Serialize(view, "_boostAmountLabel", Font(boost, "Amount", ""));
			// The boost root is itself the button. The Image added next gives the object a
			// Graphic, which uGUI needs to register clicks on the root.
			Button button = boost.AddComponent<Button>();
			boost.AddComponent<Image>();
			Host.AddPersistentListener(button.onClick, view, "BoostPressed");
			Serialize(view, "_boostButton", button);
			return boost;
		}

		// A view prefab's root: a UI object with the view's show/hide helper.
		private static GameObject View<T>(string name) where T : ShowHideView
		{
			// The order matters here. The show/hide helper is added before the view type T, so
			// components added after View returns, such as SlideThrough, can find the helper in
			// their Awake.
			GameObject view = Ui(null, name);
			view.AddComponent<ViewShowHideHelper>();
			view.AddComponent<T>();
			return view;
		}

		private static GameObject Ui(GameObject parent, string name)
		{
			// Every UI object is created with a RectTransform. A null parent leaves it at the
			// scene root, as the prefab roots are.
			GameObject child = new GameObject(name, typeof(RectTransform));
			if (parent != null)
			{
				// Passing false to SetParent keeps the child's local position, rotation and scale
				// instead of adjusting them to hold its world placement.
				child.transform.SetParent(parent.transform, false);
			}
			return child;
		}

		private static FontController Font(GameObject parent, string name, string text)
		{
			// The Text and the FontController sit on the same new child. Callers get the
			// controller, and the initial text is already set on the Text.
			Text label = Ui(parent, name).AddComponent<Text>();
			label.text = text;
			return label.gameObject.AddComponent<FontController>();
		}

		private static Image Picture(GameObject parent, string name, string spriteName)
		{
			Image image = Ui(parent, name).AddComponent<Image>();
			// A null sprite name leaves the Image without a sprite.
			if (spriteName != null)
			{
				// Any other name gets a new 1x1 texture cut as a 1x1 sprite with a zero pivot. Its
				// only identifying trait is the name set on the next line.
				image.sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
				image.sprite.name = spriteName;
			}
			return image;
		}

		private static Image[] StarImages(GameObject parent)
		{
			GameObject stars = Ui(parent, "Stars");
			// The three images share the file name "star.png" and sit under one "Stars" object, in
			// order Star1 to Star3.
			return new[] { Picture(stars, "Star1", "star.png"), Picture(stars, "Star2", "star.png"), Picture(stars, "Star3", "star.png") };
		}

		private static Button Press(GameObject parent, string name, string text, UnityEngine.Object target, string method, object argument = null)
		{
			GameObject child = Ui(parent, name);
			// The button's caption is a child "Label" text under the button object. The returned
			// Button is on the parent child, not on the label.
			Font(child, "Label", text);
			Button button = child.AddComponent<Button>();
			// The optional argument is passed through unchanged. Callers that omit it pass null,
			// and PauseView's ExitLevelAction gets true or false here.
			Host.AddPersistentListener(button.onClick, target, method, argument);
			return button;
		}

		private static Toggle Switch(GameObject parent, string name, UnityEngine.Object target, string method)
		{
			Toggle toggle = Ui(parent, name).AddComponent<Toggle>();
			// isOn is set to true before the listener is attached, so building the toggle does not
			// call the view's handler.
			toggle.isOn = true;
			Host.AddPersistentListener(toggle.onValueChanged, target, method);
			return toggle;
		}
	}

	// The clip of the popups that pass over the board (game start slider, end game texts): it slides the popup through the screen, then hides it.
	public class SlideThrough : MonoBehaviour, IViewEventSubscriber, IViewShowEndSubscriber
	{
		/// <summary>
		/// A popup stays up for 2 seconds after its show ends before it hides.
		/// </summary>
		private const float Seconds = 2f;

		void Awake()
		{
			// This needs a ViewShowHideHelper on the same object when Awake runs. View<Popup> adds
			// one before SlideThrough is added.
			GetComponent<ViewShowHideHelper>().Subscribe(this);
		}

		public void OnViewShowEnd(GameObject view)
		{
			// The wait starts only after the show has ended, so the show time comes on top of the
			// 2 seconds.
			StartCoroutine(HideAfterSlide());
		}

		private IEnumerator HideAfterSlide()
		{
			yield return new WaitForSeconds(Seconds);
			// This needs a Popup on the same object. Both users, GameStartSlider and the flavor
			// texts, are built with View<Popup>.
			GetComponent<Popup>().Hide();
		}
	}
}

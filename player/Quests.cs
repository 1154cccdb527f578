// The Unity player's part: the quest, tutorial and notice models in the game-context loader, and the prefabs their views load by name (the quest slider and its cells, the quest intro and complete dialogs, the tutorial hand, the notice dialogs).
using Belsavel.Core;
using Belsavel.Core.GameContext;
using Belsavel.DisplayNotice;
using Belsavel.DisplayNotice.UI;
using Belsavel.Game.UI;
using Belsavel.Puzzle;
using Belsavel.Quests;
using Belsavel.Tutorials;
using Belsavel.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		// The framework tutorial the quest slider plays when it first shows (data/system/Tutorials.json).
		public const int QuestSliderTutorialId = 1;

		/// <summary>
		/// The implementation follows right after this declaration. A partial method with no body
		/// would have its calls dropped, so the body here is what makes the loader builder's
		/// AddQuestModels call add anything.
		/// </summary>
		static partial void AddQuestModels(GameObject loader);

		static partial void AddQuestModels(GameObject loader)
		{
			// Model names each child as property name plus type name, for example "QuestsQuests".
			// The quest list is cached as system data, while progress and notices are cached per
			// user.
			Model<Quests>(loader, "Quests", CacheDataType.System);
			Model<QuestProgressDictionary>(loader, "QuestProgress", CacheDataType.User);
			// Of the three models here, only the notices model is flagged optional.
			Model<DisplayNotices>(loader, "DisplayNotices", CacheDataType.User).optional = true;
			// The tutorial manager sits on its own child, while the stars broadcaster goes on the
			// loader object itself.
			Child(loader, "TutorialManager").AddComponent<TutorialManager>();
			loader.AddComponent<HaveStarsOnWorldBroadcaster>();
		}

		static partial void RegisterQuestPrefabs()
		{
			// Each RegisterNamedPrefab also records a "name.prefab" entry in _namedAssets. Only
			// names registered before BuildResources writes the manifest end up in
			// resourceManifest.bytes.
			RegisterNamedPrefab("QuestsSlider", BuildQuestsSlider);
			// Both cell prefabs share one builder. The name is passed through so the built object
			// carries its registered name, and the flag adds the cross-promotion parts.
			RegisterNamedPrefab("QuestsItemView", () => BuildQuestCell("QuestsItemView", false));
			RegisterNamedPrefab("QuestsCrossPromoItemView", () => BuildQuestCell("QuestsCrossPromoItemView", true));
			RegisterNamedPrefab("QuestIntroDialog", BuildQuestIntroDialog);
			RegisterNamedPrefab("QuestCompletedDialog", BuildQuestCompletedDialog);
			RegisterNamedPrefab("TutorialHand", BuildTutorialHand);
			RegisterNamedPrefab("RateThisGameDialog", BuildRateThisGameDialog);
			RegisterNamedPrefab("ValuePackDialog", BuildValuePackDialog);
			// BuildMandatoryNoticeDialog builds no Dialog component. This named prefab adds one,
			// while the "Prefabs/Dialogs/MandatoryNoticeDialog" path in Scenes.cs uses the builder
			// as it is.
			RegisterNamedPrefab("MandatoryNoticeDialog", () =>
			{
				GameObject dialog = BuildMandatoryNoticeDialog();
				dialog.AddComponent<Dialog>();
				return dialog;
			});
		}

		// The slider's items sit in a grid that slides out when its button is pressed.
		private static GameObject BuildQuestsSlider()
		{
			GameObject slider = new GameObject("QuestsSlider", typeof(RectTransform));
			QuestsSliderView view = slider.AddComponent<QuestsSliderView>();
			// Serialize finds private fields by name and throws MissingFieldException if the view
			// has no such field. Every string here must therefore match a field of
			// QuestsSliderView or of one of its base types.
			Serialize(view, "_tweenController", slider.AddComponent<TweenController>());
			GameObject items = Child(slider, "Items");
			GridLayoutGroup layout = items.AddComponent<GridLayoutGroup>();
			// Each quest cell in the slider's grid is laid out at 200 by 100 units.
			layout.cellSize = new Vector2(200f, 100f);
			Serialize(view, "_layout", layout);
			Serialize(view, "_collectionView", items.AddComponent<CollectionView>());
			// The button's onClick is bound by method name to the view's SlideButtonPressed, as a
			// serialized listener rather than a runtime delegate.
			Host.AddPersistentListener(ButtonChild(slider, "SlideButton", "Quests").onClick, view, "SlideButtonPressed");
			// QuestSliderTutorialId (1) goes to PlayTutorialOnStart, so the slider asks for that
			// tutorial when it starts.
			slider.AddComponent<PlayTutorialOnStart>().tutorialId = QuestSliderTutorialId;
			return slider;
		}

		// A quest in the slider: its description, reward, the level it is about, the button that follows its action; a cross-promotion quest also has its game's button and icon.
		private static GameObject BuildQuestCell(string name, bool crossPromo)
		{
			GameObject cell = new GameObject(name, typeof(RectTransform));
			QuestCellView view = cell.AddComponent<QuestCellView>();
			// The whole-cell button calls the view's CellTapped, whereas the Go button below
			// targets a separate QuestCellActionButton component on the same cell.
			Host.AddPersistentListener(ButtonChild(cell, "CellButton", "Info").onClick, view, "CellTapped");
			Serialize(view, "_description", Font(cell, "Description"));
			Serialize(view, "_quantityLabel", Font(cell, "RewardQuantity"));
			GameObject badge = Child(cell, "LevelBadge");
			Serialize(view, "_levelBadge", badge);
			Serialize(view, "_levelNumber", Font(badge, "LevelNumber"));
			Host.AddPersistentListener(ButtonChild(cell, "GoButton", "Go").onClick, cell.AddComponent<QuestCellActionButton>(), "ActionButtonTapped");
			// Only the cross-promotion variant gets the Play button and icon image. For the plain
			// cell, those view fields keep whatever value they start with.
			if (crossPromo)
			{
				Button play = ButtonChild(cell, "CrossPromoButton", "Play");
				Host.AddPersistentListener(play.onClick, view, "CrossPromoButtonTapped");
				Serialize(view, "_crossPromoButton", play.gameObject);
				Serialize(view, "_crossPromoImage", Child(cell, "CrossPromoImage").AddComponent<Image>());
			}
			return cell;
		}

		private static GameObject BuildQuestIntroDialog()
		{
			GameObject dialog = DialogObject("QuestIntroDialog");
			QuestIntroView view = dialog.AddComponent<QuestIntroView>();
			Serialize(view, "_image", Child(dialog, "Image").AddComponent<Image>());
			Serialize(view, "_questTitleLabel", Font(dialog, "Title"));
			Serialize(view, "_questDescriptionLabel", Font(dialog, "Description"));
			// DialogObject already added the Dialog component, so GetComponent finds it, and the
			// close button calls its Hide.
			CloseButton(dialog, dialog.GetComponent<Dialog>(), "Hide");
			return dialog;
		}

		private static GameObject BuildQuestCompletedDialog()
		{
			GameObject dialog = DialogObject("QuestCompletedDialog");
			QuestCompleteView view = dialog.AddComponent<QuestCompleteView>();
			// The header is a fixed label that is not wired to the view; only the fields passed to
			// Serialize are set from data.
			Label(dialog, "Header", "Quest complete!");
			Serialize(view, "_description", Font(dialog, "Description"));
			GameObject reward = Child(dialog, "RewardView");
			// Both the reward view and the no-reward view are built and handed to the view, which
			// holds both alternatives.
			Serialize(view, "_rewardView", reward);
			Serialize(view, "_rewardAmount", Font(reward, "RewardAmount"));
			Label(reward, "RewardName", "gems");
			GameObject noReward = Child(dialog, "NoRewardView");
			Label(noReward, "Label", "Well done!");
			Serialize(view, "_noRewardView", noReward);
			GameObject badge = Child(dialog, "LevelBadge");
			Serialize(view, "_levelBadge", badge);
			Serialize(view, "_levelNumber", Font(badge, "LevelNumber"));
			Serialize(view, "_crossPromoImage", Child(dialog, "CrossPromoImage").AddComponent<Image>());
			CloseButton(dialog, dialog.GetComponent<Dialog>(), "Hide");
			return dialog;
		}

		private static GameObject BuildTutorialHand()
		{
			GameObject hand = new GameObject("TutorialHand", typeof(RectTransform));
			// The tutorial hand gets a Popup rather than a Dialog, and no close button.
			hand.AddComponent<Popup>();
			hand.AddComponent<TutorialHandView>();
			Label(hand, "Hand", "(hand)");
			return hand;
		}

		private static GameObject BuildRateThisGameDialog()
		{
			GameObject dialog = DialogObject("RateThisGameDialog");
			RateThisGameNoticeView view = dialog.AddComponent<RateThisGameNoticeView>();
			// Here the view's title and message fields get plain Text labels, not the
			// FontController that Font adds.
			Serialize(view, "_titleText", Label(dialog, "Title", ""));
			Serialize(view, "_messageText", Label(dialog, "Message", ""));
			Host.AddPersistentListener(ButtonChild(dialog, "RateButton", "Rate").onClick, view, "OnRateButtonPressed");
			CloseButton(dialog, dialog.GetComponent<Dialog>(), "Hide");
			return dialog;
		}

		private static GameObject BuildValuePackDialog()
		{
			GameObject dialog = DialogObject("ValuePackDialog");
			ValuePackView view = dialog.AddComponent<ValuePackView>();
			Serialize(view, "_titleLabel", Font(dialog, "Title"));
			Serialize(view, "_descriptionLabel", Font(dialog, "Description"));
			// The value-pack close button calls the view's own CloseButtonPressed rather than
			// Dialog.Hide.
			CloseButton(dialog, view, "CloseButtonPressed");
			return dialog;
		}

		/// <summary>
		/// Dialogs built here carry a RectTransform and a Dialog from the start, which the
		/// CloseButton calls that follow rely on.
		/// </summary>
		private static GameObject DialogObject(string name)
		{
			GameObject dialog = new GameObject(name, typeof(RectTransform));
			dialog.AddComponent<Dialog>();
			return dialog;
		}

		/// <summary>
		/// Without a System using in this file, Object is UnityEngine.Object, which is the target
		/// type AddPersistentListener receives.
		/// </summary>
		private static void CloseButton(GameObject dialog, Object target, string method)
		{
			Host.AddPersistentListener(ButtonChild(dialog, "CloseButton", "Close").onClick, target, method);
		}

		private static FontController Font(GameObject parent, string name)
		{
			// The label starts with empty text. FontController is added on the same object as the
			// Text, and LinkComponents is called once both are there.
			FontController font = Label(parent, name, "").gameObject.AddComponent<FontController>();
			font.LinkComponents();
			return font;
		}
	}
}

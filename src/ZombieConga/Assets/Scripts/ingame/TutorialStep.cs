/*
 * Runs one step of an in-game tutorial. ConvertToMessage packs the inspector-set fields into a
 * step message; at runtime the step works the other way, building its action and component objects
 * from stepMessage in OnStepEnter. When the board is to be grayed out, OnStepEnter also overlays
 * every slot that is not highlighted; OnStepExit clears all overlays and destroys the step's child
 * objects and action. Input checks delegate to the action, so they hold only between enter and
 * exit.
 */
using System.Collections.Generic;
using UnityEngine;
using Belsavel.UI;
using Belsavel.Game.UI;
using Belsavel.Core;
using Belsavel.Core.Protobuf;
using Belsavel.Puzzle;

namespace Belsavel.Game
{
	public class TutorialStep : MonoBehaviour {
		public TutorialComponentDialog dialog;
		public TutorialComponentArrow arrow;
		public TutorialComponentSpotlight spotlight;

		public TutorialActionType actionType;
		public float delay;
		public bool grayOutBoard;
		public bool highlightTargeting;
		public List<IntVector2> slotsToHighlight = new List<IntVector2>();
		public List<TileSlotPropertyType> slotPropertiesToHighlight = new List<TileSlotPropertyType>();
		public List<TilePrimaryPropertyType> tilePropertiesToHighlight = new List<TilePrimaryPropertyType>();

		public string prefabName;
		public TutorialAction action;
		public TutorialStepMessage stepMessage;

		public TutorialStepMessage ConvertToMessage() {
			TutorialStepMessage message = new TutorialStepMessage();
			// action must be set here, since its message is packed together with actionType.
			message.action.SetAction(actionType, action.ConvertToMessage());
			if (dialog != null) {
				message.components.Add(TutorialComponentType.Dialog, dialog.ConvertToMessage());
			}
			if (arrow != null) {
				message.components.Add(TutorialComponentType.Arrow, arrow.ConvertToMessage());
			}
			if (spotlight != null) {
				message.components.Add(TutorialComponentType.Spotlight, spotlight.ConvertToMessage());
			}

			// Each slot is copied into a new slot message; the property lists are copied into new
			// lists.
			foreach (IntVector2 slot in slotsToHighlight) {
				TileSlotMessage slotMessage = new TileSlotMessage();
				slotMessage.x = slot.x;
				slotMessage.y = slot.y;
				message.slotsToHighlight.Add(slotMessage);
			}

			message.slotPropertiesToHighlight = new List<TileSlotPropertyType>(slotPropertiesToHighlight);
			message.tilePropertiesToHighlight = new List<TilePrimaryPropertyType>(tilePropertiesToHighlight);

			message.delay = delay;
			message.grayOutBoard = grayOutBoard;
			message.highlightTargeting = highlightTargeting;

			return message;
		}
		
		/// <summary>
		/// GetOrAddComponent reuses an action component already on this object. An unmatched type
		/// leaves action as it was; only when that is null does the step fall back to a dialog
		/// action and record Dialog as its type.
		/// </summary>
		void InitializeAction() {
			switch (stepMessage.action.actionType) {
			case TutorialActionType.Dialog:
				action = gameObject.GetOrAddComponent<TutorialActionDialog>();
				break;
			case TutorialActionType.PreBossToss:
				action = gameObject.GetOrAddComponent<TutorialActionPreBossToss>();
				break;
			case TutorialActionType.SelectBoost:
				action = gameObject.GetOrAddComponent<TutorialActionSelectBoost>();
				break;
			case TutorialActionType.Swap:
				action = gameObject.GetOrAddComponent<TutorialActionSwap>();
				break;
			case TutorialActionType.UseBoostOnSlot:
				action = gameObject.GetOrAddComponent<TutorialActionUseBoostOnSlot>();
				break;
			default:
				break;
			}
			if (action == null) {
				actionType = TutorialActionType.Dialog;
				action = gameObject.GetOrAddComponent<TutorialActionDialog>();
			}
			action.SetupWithMessage(stepMessage.action.Action());
		}

		void InitializeComponents() {
			TutorialComponent component = null;

			// Each message entry gets its own child object under this step, which OnStepExit later
			// destroys; entries of unknown type have their empty object destroyed and are skipped.
			foreach (KeyValuePair<TutorialComponentType, ProtobufMessage> pair in stepMessage.components.Components) {
				component = null;
				GameObject componentObj = new GameObject();
				componentObj.transform.SetParent(transform, false);
				switch (pair.Key) {
				case TutorialComponentType.Arrow: {
					arrow = componentObj.GetOrAddComponent<TutorialComponentArrow>();
					componentObj.name = "ComponentArrow";
					component = arrow;
					break;
				}
				case TutorialComponentType.Dialog: {
					dialog = componentObj.GetOrAddComponent<TutorialComponentDialog>();
					componentObj.name = "ComponentDialog";
					component = dialog;
					break;
				}
				case TutorialComponentType.Spotlight: {
					spotlight = componentObj.GetOrAddComponent<TutorialComponentSpotlight>();
					componentObj.name = "ComponentSpotlight";
					component = spotlight;
					break;
				}
				default:
					break;
				}

				if (component == null) {
					Destroy (componentObj);
					continue;
				}

				component.SetupWithMessage(pair.Value);
			}
		}

		/// <summary>
		/// stepMessage must be set first; the action and components are rebuilt from it each time
		/// the step is entered.
		/// </summary>
		public void OnStepEnter(AppPuzzleBoard board) {
			InitializeAction();
			InitializeComponents();
			action.OnStepEnter(board);

			SlotEnumerator<TileSlot> enumerator = board.SlotEnumerator<TileSlot>();
			TileSlot slot = null;
			// grayOutBoard is tested on each pass, so when it is false no slot is visited. A slot
			// stays uncovered if it is listed in slotsToHighlight, has any listed slot property,
			// holds a tile whose primary property is listed, or is targeted while
			// highlightTargeting is on.
			while (stepMessage.grayOutBoard && enumerator.MoveNext()) {
				slot = enumerator.Current;
				bool containsSlot = false;
				foreach (TileSlotMessage slotMessage in stepMessage.slotsToHighlight) {
					if (slotMessage.x == slot.X && slotMessage.y == slot.Y) {
						containsSlot = true;
						break;
					}
				}
				if (containsSlot) {
					continue;
				}
				bool isHighlightedSlotProperty = false;
				for (int i = 0; i < stepMessage.slotPropertiesToHighlight.Count; i++) {
					if (!slot.properties.ContainsKey(stepMessage.slotPropertiesToHighlight[i])) {
						continue;
					}
					isHighlightedSlotProperty = true;
					break;
				}
				if (isHighlightedSlotProperty) {
					continue;
				}
				if (slot.TileObject != null && stepMessage.tilePropertiesToHighlight.Contains(slot.TileObject.PrimaryProperty.PropertyType())) {
					continue;
				}
				if (stepMessage.highlightTargeting && slot.IsTargeted()) {
					continue;
				}

				slot.SetTutorialOverlayEnabled(true);
			}

			// These three action types get no okay button; every other type shows one when a
			// dialog exists.
			switch (action.ActionType()) {
			case TutorialActionType.Swap:
			case TutorialActionType.SelectBoost:
			case TutorialActionType.UseBoostOnSlot:
				break;
			default:
				if (dialog != null) {
					dialog.ShowOkayButton(true);
				}
				break;
			}
		}

		public void OnStepExit(AppPuzzleBoard board) {
			action.OnStepExit(board);
			// Overlays are cleared on every slot, whether or not this step grayed the board.
			SlotEnumerator<TileSlot> enumerator = board.SlotEnumerator<TileSlot>();
			while (enumerator.MoveNext()) {
				enumerator.Current.SetTutorialOverlayEnabled(false);
			}
			// Removes every child object, including the component objects made in
			// InitializeComponents.
			for (int i = transform.childCount - 1; i >= 0; i--) {
				Destroy(transform.GetChild(i).gameObject);
			}
			Destroy(action);
			action = null;

			arrow = null;
			dialog = null;
			spotlight = null;
		}

		/// <summary>
		/// Input stays open only for swap and pre-boss toss steps; action must be set, so call this
		/// between enter and exit.
		/// </summary>
		public bool BlockInput() {
			switch (action.ActionType()) {
			case TutorialActionType.Swap:
			case TutorialActionType.PreBossToss:
				return false;
			default:
				return true;
			}
		}

		public bool ValidMove(TileSlot[] tileSlotsSwapped) {
			return action.ValidMove(tileSlotsSwapped);
		}

		public bool ValidBoostSelected(BonusType boostType) {
			return action.ValidBoostSelected(boostType);
		}

		public bool ValidBoostSlotSelected(TileSlot slot) {
			return action.ValidBoostSlotSelected(slot);
		}
	}
}

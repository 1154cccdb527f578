/*
 * Exports tutorial data as SQL INSERT statements to the log, driven by a coroutine. For each level
 * with a tutorial prefab it loads the prefab and writes one meta_tutorial row. It then loads each
 * step prefab and writes an action row, component rows and a step row that refers to both by id.
 * Tutorial, action and component ids start at 1 and keep counting across all levels, so the ids
 * hold only within one run's output. Every value is written inside double quotes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Belsavel.Core;
using Belsavel.Puzzle;

namespace Belsavel.Game
{
	public class TutorialSQL : Singleton<TutorialSQL>
	{
		/// <summary>
		/// Runs on this singleton's object; the text is logged only once the coroutine finishes.
		/// </summary>
		public void OutputSqlQuery() {
			StartCoroutine(GetSQLQueryForTutorials());
		}

		public IEnumerator GetSQLQueryForTutorials() {
			int startingTutorialId = 1;
			int startingActionId = 1;
			int startingComponentId = 1;

			System.Text.StringBuilder builder = new System.Text.StringBuilder();

			List<int> levelIds = Singleton<PuzzleLevelDataDictionary>.Instance.AllLevelIds();
			foreach (int levelId in levelIds) {
				AppLevelDataMessage levelData = Singleton<AppLevelDataDictionary>.Instance[levelId];
				if (string.IsNullOrEmpty(levelData.inGameTutorialPrefabName)) {
					continue;
				}

				GameObject loadedTutorial = null;
				// Loading completes through a callback; the loop below yields once per frame until
				// the callback has stored the object.
				PrefabLoader.InstantiateOnObject(gameObject, levelData.inGameTutorialPrefabName, (loadedObject) => {
					loadedTutorial = loadedObject;
				});
				while (loadedTutorial == null) {
					yield return null;
				}

				Tutorial tutorial = loadedTutorial.GetComponent<Tutorial>();
				// output tutorial
				builder.AppendLine("INSERT INTO meta_tutorial (id, level_id, name, disable_pause_button, disable_replay_button, disable_end_game_bonus, seed)");
				// Booleans become "1" or "0"; the name column is Level plus the level id, e.g.
				// Level 12.
				builder.AppendFormat("VALUES (\"{0}\", \"{1}\", \"{2}\", \"{3}\", \"{4}\", \"{5}\", \"{6}\");\n", startingTutorialId, levelId, string.Format("Level {0}", levelId), tutorial.disablePauseButton ? "1" : "0", tutorial.disableReplayButton ? "1" : "0", tutorial.disableEndGameBonus ? "1" : "0", tutorial.seed);
				// Only the tutorial's flags and seed are read, so the instance is destroyed before
				// the steps load.
				Destroy(loadedTutorial);

				// Step numbers restart at 0 for each tutorial, while action and component ids do
				// not.
				int stepIndex = 0;

				foreach (string stepName in levelData.inGameTutorialStepNames) {
					loadedTutorial = null;
					PrefabLoader.InstantiateOnObject(gameObject, stepName, (loadedObject) => {
						loadedTutorial = loadedObject;
					});
					while (loadedTutorial == null) {
						yield return null;
					}
					
					TutorialStep step = loadedTutorial.GetComponent<TutorialStep>();
					
					// output tutorial actions

					OutputSQLForAction(builder, loadedTutorial, startingTutorialId, startingActionId, stepIndex);
					
					// output tutorial components
					List<int> componentIds = new List<int>();
					// Returns the next unused component id, and componentIds collects the ids this
					// step used: a step with a dialog and spotlight when the counter is 5 writes
					// ids 5 and 6, gives the string [5,6] and returns 7.
					startingComponentId = OutputSQLForComponents(builder, step, startingTutorialId, startingComponentId, stepIndex, componentIds);
					
					string componentIdString = ConvertArrayToString<int>(componentIds);
					
					// output tutorial steps
					System.Text.StringBuilder slotsToHighlightString = new System.Text.StringBuilder();
					slotsToHighlightString.Append("[");
					// Produces nested pairs, e.g. slots (1,2) and (3,4) give [[1,2],[3,4]]; no
					// slots give [].
					for (int i = 0; i < step.slotsToHighlight.Count; i++) {
						slotsToHighlightString.AppendFormat("[{0},{1}]", step.slotsToHighlight[i].x, step.slotsToHighlight[i].y);
						if (i < step.slotsToHighlight.Count - 1) {
							slotsToHighlightString.Append(",");
						}
					}
					slotsToHighlightString.Append("]");
					
					string slotPropertiesToHighlightString = ConvertArrayToString<TileSlotPropertyType>(step.slotPropertiesToHighlight);
					string tilePropertiesToHighlightString = ConvertArrayToString<TilePrimaryPropertyType>(step.tilePropertiesToHighlight);

					// Optional columns are added only for non-empty lists, under the same tests as
					// the values below, so columns and values stay in the same order.
					builder.Append("INSERT INTO meta_tutorial_step (tutorial_id, step, action_id, component_ids, delay, gray_out_board, highlight_targeting");
					if (step.slotsToHighlight.Count > 0) {
						builder.Append(", slots_to_highlight");
					}
					if (step.slotPropertiesToHighlight.Count > 0) {
						builder.Append(", slot_properties_to_highlight");
					}
					if (step.tilePropertiesToHighlight.Count > 0) {
						builder.Append(", tile_properties_to_highlight");
					}
					builder.Append(")\n");
					// action_id is the counter just passed to OutputSQLForAction, which writes one
					// action row per step.
					builder.AppendFormat("VALUES (\"{0}\", \"{1}\", \"{2}\", \"{3}\", \"{4}\", \"{5}\", \"{6}\"", startingTutorialId, stepIndex, startingActionId, componentIdString, step.delay, step.grayOutBoard ? "1" : "0", step.highlightTargeting ? "1" : "0");
					if (step.slotsToHighlight.Count > 0) {
						builder.AppendFormat(", \"{0}\"", slotsToHighlightString);
					}
					if (step.slotPropertiesToHighlight.Count > 0) {
						builder.AppendFormat(", \"{0}\"", slotPropertiesToHighlightString);
					}
					if (step.tilePropertiesToHighlight.Count > 0) {
						builder.AppendFormat(", \"{0}\"", tilePropertiesToHighlightString);
					}
					builder.Append(");\n");

					// The action id advances with every step, across tutorials too.
					startingActionId++;
					stepIndex++;
				}

				startingTutorialId++;
			}

			Debug.Log(builder.ToString());
		}
		
		/// <summary>
		/// Writes one meta_tutorial_action row; the extra columns and their values come from two
		/// switches on the same action type and must list fields in the same order. Other action
		/// types write only the four base columns.
		/// </summary>
		void OutputSQLForAction(System.Text.StringBuilder builder, GameObject loadedTutorial, int startingTutorialId, int startingActionId, int stepIndex) {
			TutorialAction action = loadedTutorial.GetComponent<TutorialAction>();
			builder.Append("INSERT INTO meta_tutorial_action (id, tutorial_id, step, action_type");
			switch (action.ActionType()) {
			case TutorialActionType.SelectBoost:
				builder.Append(", bonus_type");
				break;
			case TutorialActionType.Swap:
				builder.Append(", slot1_x, slot1_y, slot2_x, slot2_y");
				break;
			case TutorialActionType.UseBoostOnSlot:
				builder.Append(", slot1_x, slot1_y");
				break;
			default:
				break;
			}
			builder.Append(")\n");
			// action_type is stored as the enum's integer value.
			builder.AppendFormat("VALUES (\"{0}\", \"{1}\", \"{2}\", \"{3}\"", startingActionId, startingTutorialId, stepIndex, ((int)action.ActionType()));
			switch (action.ActionType()) {
			case TutorialActionType.SelectBoost: {
				// The cast is chosen by ActionType(), so each action class must report its
				// matching type.
				TutorialActionSelectBoost selectBoost = (TutorialActionSelectBoost)action;
				builder.AppendFormat(", \"{0}\"", (int)selectBoost.typeToUse);
				break;
			}
			case TutorialActionType.Swap: {
				TutorialActionSwap swap = (TutorialActionSwap)action;
				builder.AppendFormat(", \"{0}\", \"{1}\", \"{2}\", \"{3}\"", swap.slot1ToSwap.x, swap.slot1ToSwap.y, swap.slot2ToSwap.x, swap.slot2ToSwap.y);
				break;
			}
			case TutorialActionType.UseBoostOnSlot: {
				TutorialActionUseBoostOnSlot useBoostOnSlot = (TutorialActionUseBoostOnSlot)action;
				builder.AppendFormat(", \"{0}\", \"{1}\"", useBoostOnSlot.slotToUse.x, useBoostOnSlot.slotToUse.y);
				break;
			}
			default: 
				break;
			}
			builder.Append(");\n");
		}

		/// <summary>
		/// Writes one meta_tutorial_component row per present component, in the fixed order arrow,
		/// dialog, spotlight, records each id in componentIds and returns the id after the last one
		/// written.
		/// </summary>
		public int OutputSQLForComponents(System.Text.StringBuilder builder, TutorialStep step, int startingTutorialId, int startingComponentId, int stepIndex, List<int> componentIds) {
			List<TutorialComponent> components = new List<TutorialComponent>();
			// Unity's object truth test: false for unassigned or destroyed components.
			if (step.arrow) {
				components.Add(step.arrow);
			}
			if (step.dialog) {
				components.Add(step.dialog);
			}
			if (step.spotlight) {
				components.Add(step.spotlight);
			}

			foreach (TutorialComponent component in components) {
				builder.Append("INSERT INTO meta_tutorial_component (id, tutorial_id, step, component_type, portrait_x, portrait_y, landscape_x, landscape_y");
				switch (component.ComponentType()) {
				case TutorialComponentType.Arrow:
					builder.Append(", portrait_arrow_direction, landscape_arrow_direction");
					break;
				case TutorialComponentType.Dialog:
					builder.Append(", text");
					break;
				case TutorialComponentType.Spotlight:
					builder.Append(", portrait_spotlight_width, portrait_spotlight_height, landscape_spotlight_width, landscape_spotlight_height");
					break;
				default:
					break;
				}
				builder.Append(")\n");
				builder.AppendFormat("VALUES (\"{0}\", \"{1}\", \"{2}\", \"{3}\"", startingComponentId, startingTutorialId, stepIndex, ((int)component.ComponentType()));
				switch (component.ComponentType()) {
				case TutorialComponentType.Arrow: {
					TutorialComponentArrow arrowComponent = (TutorialComponentArrow)component;
					builder.AppendFormat(", \"{0}\", \"{1}\", \"{2}\", \"{3}\", \"{4}\", \"{5}\"", arrowComponent.portraitX, arrowComponent.portraitY, arrowComponent.landscapeX, arrowComponent.landscapeY, ((int)arrowComponent.direction), ((int)arrowComponent.landscapeDirection));
					break;
				}
				case TutorialComponentType.Dialog: {
					TutorialComponentDialog dialogComponent = (TutorialComponentDialog)component;
					// Dialog text is escaped before quoting; a null text formats as nothing
					// between the quotes.
					builder.AppendFormat(", \"{0}\", \"{1}\", \"{2}\", \"{3}\", \"{4}\"", dialogComponent.portraitX, dialogComponent.portraitY, dialogComponent.landscapeX, dialogComponent.landscapeY, EscapeSqlString(dialogComponent.text));
					break;
				}
				case TutorialComponentType.Spotlight: {
					TutorialComponentSpotlight spotlightComponent = (TutorialComponentSpotlight)component;
					// Portrait position comes from x and y; values follow the column order: four
					// positions, then portrait width and height, then landscape width and height.
					builder.AppendFormat(", \"{0}\", \"{1}\", \"{2}\", \"{3}\", \"{4}\", \"{5}\", \"{6}\", \"{7}\"", spotlightComponent.x, spotlightComponent.y, spotlightComponent.landscapeX, spotlightComponent.landscapeY, spotlightComponent.width, spotlightComponent.height, spotlightComponent.landscapeWidth, spotlightComponent.landscapeHeight);
					break;
				}
				default:
					break;
				}
				builder.Append(");\n");

				componentIds.Add(startingComponentId);

				startingComponentId++;
			}

			return startingComponentId;
		}

		/// <summary>
		/// Backslashes are doubled before quotes are escaped; in the other order the backslash
		/// added for each quote would be doubled too. Example: say "hi" becomes say \"hi\", and a\b
		/// becomes a\\b.
		/// </summary>
		string EscapeSqlString(string value) {
			if (value == null) {
				return null;
			}
			return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
		}

		/// <summary>
		/// Writes each element through Convert.ToInt32, so enum lists become their integer values,
		/// e.g. [2,5]; an empty list gives [].
		/// </summary>
		string ConvertArrayToString<T>(List<T> array) {
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			builder.Append("[");
			for (int i = 0; i < array.Count; i++) {
				builder.AppendFormat("{0}", Convert.ToInt32(array[i]));
				if (i < array.Count - 1) {
					builder.Append(",");
				}
			}
			builder.Append("]");
			return builder.ToString();
		}
	}
}

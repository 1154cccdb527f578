/*
 * Runs an in-game tutorial as a sequence of steps taken from the level data's tutorial message.
 * Initialize stores the board, adds one matching boost for each SelectBoost step, subscribes to
 * the static transition events and starts the first step. Each Transition or TransitionOnBoostUsed
 * call exits the current step and advances the index. After that step's delay, it puts a
 * TutorialStep component on this GameObject and enters it. Input checks from the board defer to
 * the current step. When the index passes the last step, InTutorial becomes false and
 * OnTutorialFinish fires.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Core.Protobuf;

namespace Belsavel.Game
{
    [System.Serializable]
    public class TileTypeCountDictionary : SerializableDictionary<Tile.Color, int>
    {
    }

    public class Tutorial : MonoBehaviour
    {        
        public int levelId = 1;
        public int seed;
        public bool disablePauseButton;
        public bool disableReplayButton;
        public bool disableEndGameBonus;
        public List<SpecialTileType> disabledSpecialTileTypes = new List<SpecialTileType>();
        public string prefabName;

        public TutorialMessage tutorialMessage;
        
        public bool InTutorial { private set; get; }
        private AppPuzzleBoard board;

        /// <summary>
        /// Starts at -1 so the first GoToNextStep increments it to 0, the first step.
        /// </summary>
        private int _currentStepIndex = -1;
        private TutorialStep _currentStep;

        /// <summary>
        /// Static, so step actions can advance the tutorial without a reference to this instance.
        /// The empty delegate initializers make invoking them with no subscriber a no-op instead of
        /// a null call.
        /// </summary>
        private static event Action OnTransition = delegate{};
        private static event Action<IBoost> OnTransitionAfterBoost = delegate{};
        public static event Action OnTutorialFinish = delegate{};

        public static void Transition()
        {
            OnTransition();
        }

        public static void TransitionOnBoostUsed(IBoost boostUsed)
        {
            OnTransitionAfterBoost(boostUsed);
        }

        /// <summary>
        /// Copies the inspector settings into a new message; steps are not copied. The disabled
        /// list is copied, so later edits to this component's list do not change the message.
        /// </summary>
        public TutorialMessage ConvertToMessage()
        {

            TutorialMessage message = new TutorialMessage();
            message.seed = seed;
            message.disablePauseButton = this.disablePauseButton;
            message.disableReplayButton = this.disableReplayButton;
            message.disableEndGameBonus = this.disableEndGameBonus;
            message.disabledSpecialTileTypes = new List<SpecialTileType> (this.disabledSpecialTileTypes);

            return message;
        }

        public void Initialize(AppPuzzleBoard board_, AppLevelDataMessage appLevelDataMessage)
        {
            this.board = board_;
            this._currentStepIndex = -1;

            // Replaces any inspector-assigned tutorialMessage with the one from the level data.
            this.tutorialMessage = appLevelDataMessage.inGameTutorial;

            foreach (var step in tutorialMessage.steps)
            {
                if (step.action.actionType == TutorialActionType.SelectBoost)
                {
                    InitializeSelectBoost(step, appLevelDataMessage);
                }
            }

            AppGameController.TriggerPuzzleGameUpdated();

            this.InTutorial = true;

            // Removing before adding keeps a repeated Initialize from subscribing twice, which
            // would make one Transition skip a step.
            RemoveListeners();
            OnTransition += GoToNextStep;
            OnTransitionAfterBoost += GoToNextStepAfterBoost;

            GoToNextStep();
        }

        /// <summary>
        /// Scans the level's in-game item ids in order and adds one of the first boost whose bonus
        /// type matches the step's selectBoost type. Ids with no boost are skipped, and if nothing
        /// matches, nothing is added.
        /// </summary>
        public void InitializeSelectBoost(TutorialStepMessage step, AppLevelDataMessage appLevelDataMessage)
        {
            foreach (var itemId in appLevelDataMessage.inGameItemIds)
            {
                IBoost boost = BoostController.Instance.GetBoostForItemId(itemId);
                if (boost == null)
                    continue;

                if (boost.Item.bonusType == step.action.selectBoost.bonusType)
                {
                    BoostController.Instance.AddBoost(boost, 1, true);
                    break;
                }
            }
        }

        void OnDisable()
        {
            if (BoostController.Instance != null)
            {
                BoostController.Instance.ClearFreeBoosts();
            }
            RemoveListeners();
        }

        public void RemoveListeners()
        {
            OnTransition -=  GoToNextStep;
            OnTransitionAfterBoost -= GoToNextStepAfterBoost;
        }

        /// <summary>
        /// _currentStep is null between a step's exit and the delayed entry of the next, so input
        /// is blocked during that gap while the tutorial runs and allowed once it has finished.
        /// </summary>
        public bool BlockInput()
        {
            if (_currentStep == null)
                return InTutorial;

            return _currentStep.BlockInput();
        }

        /// <summary>
        /// In the same null gap, no move is valid during the tutorial and every move is valid after
        /// it; 133 and 141 follow the same rule.
        /// </summary>
        public bool ValidMove(TileSlot[] tileSlotsSwapped)
        {
            if (_currentStep == null)
                return InTutorial == false;

            return _currentStep.ValidMove(tileSlotsSwapped);
        }

        public bool ValidBoostSelected(BonusType bonusType)
        {
            if (_currentStep == null)
                return InTutorial == false;

            return _currentStep.ValidBoostSelected(bonusType);
        }

        public bool ValidBoostSlotSelected(TileSlot slot)
        {
            if (_currentStep == null)
                return InTutorial == false;

            return _currentStep.ValidBoostSlotSelected(slot);
        }

        /// <summary>
        /// Exiting and re-entering re-runs the step's setup on the board without changing the
        /// index.
        /// </summary>
        public void ReloadCurrentStep()
        {
            if (_currentStep == null)
                return;

            _currentStep.OnStepExit(board);
            _currentStep.OnStepEnter(board);
        }

        void GoToNextStepAfterBoost(IBoost boost)
        {
            GoToNextStep();
        }

        /// <summary>
        /// With three steps, successive calls set the index to 0, 1 and 2; the fourth call reaches
        /// 3 &gt;= 3 and ends the tutorial.
        /// </summary>
        void GoToNextStep()
        {
            if (_currentStep != null)
            {
                _currentStep.OnStepExit(board);
                _currentStep = null;
            }

            _currentStepIndex++;
            if (_currentStepIndex >= tutorialMessage.steps.Count)
            {
                InTutorial = false;
                OnTutorialFinish();
                return;
            }

            ShowStepAfterDelay();
        }

        void ShowStepAfterDelay()
        {
            StartCoroutine(ShowStepAfterDelayInternal());
        }

        /// <summary>
        /// _currentStep stays null for the whole delay. GetOrAddComponent reuses the TutorialStep
        /// already on this GameObject, so each step reuses one component with a new stepMessage.
        /// </summary>
        System.Collections.IEnumerator ShowStepAfterDelayInternal()
        {
            yield return new WaitForSeconds(tutorialMessage.steps[_currentStepIndex].delay);
            _currentStep = gameObject.GetOrAddComponent<TutorialStep>();
            _currentStep.stepMessage = tutorialMessage.steps[_currentStepIndex];
            _currentStep.OnStepEnter(board);
        }

        /// <summary>
        /// True only while a step is active and its component types include Dialog.
        /// </summary>
        public bool ShowingTutorialDialog()
        {
            if (_currentStep == null)
                return false;

            return _currentStep.stepMessage.components.types.Contains(TutorialComponentType.Dialog);
        }
    }
}

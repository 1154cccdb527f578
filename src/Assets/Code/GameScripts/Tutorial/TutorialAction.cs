using System;
using Belsavel.Core.Protobuf;
using UnityEngine;

namespace Belsavel.Game
{
    // TutorialAction is the base action that can be tied to a tutorial
    // Callbacks related to tutorial actions should be defined in this class (using SwapMade as an example)
    // The function OnSwapMade should be called when the swap is made
    // To make a specific tutorial action, you should follow the method in TutorialActionSwap
    public abstract class TutorialAction : MonoBehaviour
    {
        /// <summary>
        /// Gameplay code raises these through the On* methods. Concrete actions subscribe in
        /// OnStepEnter and unsubscribe in OnStepExit. The empty delegates let them be raised with
        /// nothing subscribed.
        /// </summary>
        public static event Action SwapMade = delegate { };
        public static event Action DialogClosed = delegate { };
        public static event Action BoostSelected = delegate { };
        public static event Action<IBoost> BoostUsedOnSlot = delegate { };
        public static event Action PreBossToss = delegate { };

        public static void OnSwapMade()
        {
            SwapMade();
        }

        public static void OnDialogClosed()
        {
            DialogClosed();
        }

        public static void OnBoostSelected()
        {
            BoostSelected();
        }

        public static void OnBoostUsedOnSlot(IBoost boostUsed)
        {
            BoostUsedOnSlot(boostUsed);
        }

        public static void OnPreBossToss()
        {
            PreBossToss();
        }

        public abstract ProtobufMessage ConvertToMessage();
        public abstract void SetupWithMessage(ProtobufMessage message);
        public abstract void OnStepEnter(AppPuzzleBoard board);
        public abstract void OnStepExit(AppPuzzleBoard board);
        public abstract TutorialActionType ActionType();

        /// <summary>
        /// The defaults reject everything, so a step whose action overrides none of these blocks
        /// all moves and boost choices.
        /// </summary>
        public virtual bool ValidMove(TileSlot[] tileSlotsSwapped) { return false; }

        public virtual bool ValidBoostSelected(BonusType bonusType) { return false; }

        public virtual bool ValidBoostSlotSelected(TileSlot slot) { return false; }

        /// <summary>
        /// Advances the tutorial one step through Tutorial's static transition event.
        /// </summary>
        public void ActionCompleted()
        {
            Tutorial.Transition();
        }
    }
}

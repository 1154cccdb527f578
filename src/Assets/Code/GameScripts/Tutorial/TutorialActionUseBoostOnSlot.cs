/*
 * Tutorial action that allows a boost only on the slot named in its message. It finishes its step
 * when BoostUsedOnSlot fires.
 */
using UnityEngine;
using Belsavel.Core;

namespace Belsavel.Game
{
    public class TutorialActionUseBoostOnSlot : TutorialAction
    {
        public IntVector2 slotToUse;

        public TutorialActionUseBoostOnSlotMessage message;

        public override Belsavel.Core.Protobuf.ProtobufMessage ConvertToMessage()
        {
            TutorialActionUseBoostOnSlotMessage message = new TutorialActionUseBoostOnSlotMessage();
            message.slotX = slotToUse.x;
            message.slotY = slotToUse.y;
            return message;
        }
        
        public override void SetupWithMessage(Belsavel.Core.Protobuf.ProtobufMessage message_)
        {
            message = (TutorialActionUseBoostOnSlotMessage)message_;
        }

        public override void OnStepEnter(AppPuzzleBoard board)
        {
            // The event carries the boost used. It is forwarded through TransitionOnBoostUsed
            // rather than ActionCompleted, so Tutorial's boost handler advances the step.
            TutorialAction.BoostUsedOnSlot += ActionCompletedForBoost;
        }

        public override void OnStepExit(AppPuzzleBoard board)
        {
            TutorialAction.BoostUsedOnSlot -= ActionCompletedForBoost;
        }

        public override TutorialActionType ActionType() 
        {
            return TutorialActionType.UseBoostOnSlot;
        }

        /// <summary>
        /// For a message with slotX 2 and slotY 5, only the slot at X 2, Y 5 passes.
        /// </summary>
        public override bool ValidBoostSlotSelected (TileSlot slot)
        {
            if (slot.X == message.slotX && slot.Y == message.slotY)
                return true;

            return false;
        }

        private void ActionCompletedForBoost(IBoost boost)
        {
            Tutorial.TransitionOnBoostUsed(boost);
        }

        /// <summary>
        /// Drops the subscription if the component is destroyed before step exit.
        /// </summary>
        private void OnDestroy()
        {
            TutorialAction.BoostUsedOnSlot -= ActionCompletedForBoost;
        }
    }
}

/*
 * Tutorial action that finishes its step when PreBossToss fires. Unlike the base class, which
 * rejects everything, it accepts every move, boost and boost slot while waiting.
 */
using UnityEngine;

namespace Belsavel.Game
{
    public class TutorialActionPreBossToss : TutorialAction
    {
        public override Belsavel.Core.Protobuf.ProtobufMessage ConvertToMessage()
        {
            return null;
        }

        public override void SetupWithMessage(Belsavel.Core.Protobuf.ProtobufMessage message_)
        {
            
        }

        public override void OnStepEnter(AppPuzzleBoard board)
        {
            TutorialAction.PreBossToss += ActionCompleted;
        }

        public override void OnStepExit(AppPuzzleBoard board)
        {
            TutorialAction.PreBossToss -= ActionCompleted;
        }

        public override TutorialActionType ActionType() 
        {
            return TutorialActionType.PreBossToss;
        }

        /// <summary>
        /// Returning true lets the player play freely during this step; the same holds for the two
        /// boost checks below.
        /// </summary>
        public override bool ValidMove(TileSlot[] tileSlotsSwapped)
        {
            return true;
        }

        public override bool ValidBoostSelected(BonusType bonusType)
        {
            return true;
        }

        public override bool ValidBoostSlotSelected(TileSlot slot)
        {
            return true;
        }

        /// <summary>
        /// Drops the subscription if the component is destroyed while a step is still active.
        /// </summary>
        private void OnDestroy()
        {
            TutorialAction.PreBossToss -= ActionCompleted;
        }
    }
}

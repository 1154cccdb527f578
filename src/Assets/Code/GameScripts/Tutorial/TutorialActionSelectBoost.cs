/*
 * Tutorial action that finishes its step when any boost is selected, while allowing only the boost
 * type named in its message to be selected.
 */
using UnityEngine;

namespace Belsavel.Game
{
    public class TutorialActionSelectBoost : TutorialAction
    {
        public BonusType typeToUse;
        /// <summary>
        /// Set by SetupWithMessage and read by ValidBoostSelected; typeToUse is used only when
        /// building a message.
        /// </summary>
        public TutorialActionSelectBoostMessage message;

        public override Belsavel.Core.Protobuf.ProtobufMessage ConvertToMessage()
        {
            TutorialActionSelectBoostMessage message = new TutorialActionSelectBoostMessage();
            message.bonusType = typeToUse;
            return message;
        }

        public override void SetupWithMessage(Belsavel.Core.Protobuf.ProtobufMessage message_)
        {
            message = (TutorialActionSelectBoostMessage)message_;
        }

        public override void OnStepEnter(AppPuzzleBoard board)
        {
            TutorialAction.BoostSelected += ActionCompleted;
        }

        public override void OnStepExit(AppPuzzleBoard board)
        {
            TutorialAction.BoostSelected -= ActionCompleted;
        }

        public override TutorialActionType ActionType() 
        {
            return TutorialActionType.SelectBoost;
        }

        /// <summary>
        /// Relies on SetupWithMessage having set message before the board asks.
        /// </summary>
        public override bool ValidBoostSelected(BonusType bonusType)
        {
            return message.bonusType == bonusType;
        }

        /// <summary>
        /// Drops the subscription if the component is destroyed before step exit.
        /// </summary>
        private void OnDestroy()
        {
            TutorialAction.BoostSelected -= ActionCompleted;
        }
    }
}

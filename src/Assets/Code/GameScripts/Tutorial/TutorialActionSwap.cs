/*
 * Tutorial action that allows only the one swap named in its message and finishes its step when
 * SwapMade fires. The two slot fields are used only to build a message; validation reads the
 * message.
 */
using UnityEngine;
using Belsavel.Core;

namespace Belsavel.Game
{
    public class TutorialActionSwap : TutorialAction
    {
        public IntVector2 slot1ToSwap;
        public IntVector2 slot2ToSwap;

        public TutorialActionSwapMessage message;

        public override Belsavel.Core.Protobuf.ProtobufMessage ConvertToMessage()
        {
            TutorialActionSwapMessage message = new TutorialActionSwapMessage();
            message.slot1X = slot1ToSwap.x;
            message.slot1Y = slot1ToSwap.y;
            message.slot2X = slot2ToSwap.x;
            message.slot2Y = slot2ToSwap.y;
            return message;
        }

        public override void SetupWithMessage(Belsavel.Core.Protobuf.ProtobufMessage message_)
        {
            message = (TutorialActionSwapMessage)message_;
        }

        public override void OnStepEnter(AppPuzzleBoard board)
        {
            TutorialAction.SwapMade += ActionCompleted;
        }

        public override void OnStepExit(AppPuzzleBoard board)
        {
            TutorialAction.SwapMade -= ActionCompleted;
        }

        public override TutorialActionType ActionType() 
        {
            return TutorialActionType.Swap;
        }

        /// <summary>
        /// The check does not depend on order. For a message of (3,4) and (3,5), both [(3,4),(3,5)]
        /// and [(3,5),(3,4)] pass. An array with any count other than two fails.
        /// </summary>
        public override bool ValidMove (TileSlot[] tileSlotsSwapped)
        {
            if (tileSlotsSwapped.Length != 2)
                return false;

            TileSlot slot1 = tileSlotsSwapped[0];
            TileSlot slot2 = tileSlotsSwapped[1];

            if (message.slot1X == slot1.X && message.slot1Y == slot1.Y
                && message.slot2X == slot2.X && message.slot2Y == slot2.Y)
                return true;

            if (message.slot1X == slot2.X && message.slot1Y == slot2.Y
                && message.slot2X == slot1.X && message.slot2Y == slot1.Y)
                return true;

            return false;
        }

        /// <summary>
        /// Drops the subscription if the component is destroyed before step exit.
        /// </summary>
        private void OnDestroy()
        {
            TutorialAction.SwapMade -= ActionCompleted;
        }
    }
}

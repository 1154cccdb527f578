/*
 * Completes a dialog tutorial step when DialogClosed fires, listening only from step enter until
 * step exit.
 */
using UnityEngine;

namespace Belsavel.Game
{
    public class TutorialActionDialog : TutorialAction
    {
        public float autoCloseDelay;

        public override Belsavel.Core.Protobuf.ProtobufMessage ConvertToMessage()
        {
            return null;
        }

        public override void SetupWithMessage(Belsavel.Core.Protobuf.ProtobufMessage message_)
        {
        }

        public override void OnStepEnter(AppPuzzleBoard board)
        {
            Belsavel.Game.TutorialAction.DialogClosed += ActionCompleted;
        }

        public override void OnStepExit(AppPuzzleBoard board)
        {
            DialogClosed -= ActionCompleted;

            // Stops any coroutines this action started.
            StopAllCoroutines();
        }

        public override TutorialActionType ActionType () 
        {
            return TutorialActionType.Dialog;
        }

        /// <summary>
        /// Unsubscribes again in case the component is destroyed without OnStepExit, so the static
        /// event holds no reference to it.
        /// </summary>
        private void OnDestroy()
        {
            TutorialAction.DialogClosed -= ActionCompleted;
        }
    }
}

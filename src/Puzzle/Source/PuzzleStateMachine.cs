/*
 * Base Animator state behaviours that hold a board or game controller assigned from outside. They
 * offer typed views of it; each cast throws InvalidCastException when the held object is not of
 * the requested type.
 */
using UnityEngine;

namespace Belsavel.Puzzle
{
    public abstract class PuzzleBoardStateMachineBehaviour : StateMachineBehaviour
    {
        public IPuzzleBoardController boardController;

        public IPuzzleBoard Board
        {
            get { return boardController.Board; }
        }

        public T BoardControllerAsType<T>() where T : IPuzzleBoardController
        {
            return (T)boardController;
        }

        public T BoardAsType<T>() where T : IPuzzleBoard
        {
            return (T)boardController.Board;
        }
    }

    public abstract class PuzzleGameStateMachineBehaviour : StateMachineBehaviour
    {
        public IPuzzleGameController gameController;

        public T GameControllerAsType<T>() where T : IPuzzleGameController
        {
            return (T)gameController;
        }
    }
}

/*
 * Base class for the game's animator states, giving each one typed access to the
 * AppGameController.
 */
using Belsavel.Puzzle;

namespace Belsavel.Game
{
	public abstract class AppGameStateBehaviour : PuzzleGameStateMachineBehaviour
	{
		public AppGameController AppGameController
		{
			get
			{
				return this.GameControllerAsType<AppGameController>();
			}
		}
	}
}

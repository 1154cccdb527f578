/*
 * Base class for the app board states; AppBoardControllerObject casts the board controller to
 * AppBoardController on first access and caches it in a field for later calls.
 */
using Belsavel.Puzzle;

namespace Belsavel.Game
{
	public abstract class AppBoardStateBehaviour : Belsavel.Puzzle.PuzzleBoardStateMachineBehaviour
	{
		AppBoardController _appBoardController;
		public AppBoardController AppBoardControllerObject
		{
			get
			{
				if (_appBoardController == null)
				{
					_appBoardController = this.BoardControllerAsType<AppBoardController>();
				}
				return _appBoardController;
			}
		}
	}
}

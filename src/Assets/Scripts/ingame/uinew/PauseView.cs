/*
 * Shows the pause popup's level label and forwards exit requests to its controller; Configure must
 * run first, since it stores the controller that ExitLevelAction calls.
 */
using Belsavel.Core;
using Belsavel.UI;
using UnityEngine;

namespace Belsavel.Game.UI
{
	public class PauseView : MonoBehaviour, IConfigurable<PauseViewController>
	{
		private PauseViewController _controller;
		
		[SerializeField]
		private FontController _levelLabel;

		public void Configure(PauseViewController inputController)
		{
			_controller = inputController;
			_levelLabel.text = Singleton<AppStrings>.Instance.StringForKey("LEVEL_PAUSE:LEVEL_NUMBER", _controller.levelDataMessage.levelData.levelId);
		}
		
		public void ExitLevelAction(bool replayLevel)
		{
			_controller.AttemptToExit(replayLevel);
		}
	}
}

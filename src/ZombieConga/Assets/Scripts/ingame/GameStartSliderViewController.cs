/*
 * Holds the move count and level type for the game-start popup, creates that popup and builds its
 * localized text. Present creates the popup asynchronously through the main view manager. In the
 * creation callback the view is configured with this controller before the popup is shown.
 */
using UnityEngine;
using Belsavel.Core;
using Belsavel.UI;
using Belsavel.Game.UI;
using Belsavel.Game;

namespace Belsavel.Game
{
	public class GameStartSliderViewController
	{
		public int numMoves;
		public LevelType levelType;

		public static void Present(GameStartSliderViewController controller)
		{
			controller.ShowView();
		}
		
		void ShowView()
		{
			ViewManagerRegistry.MainViewManager.Create<Popup>("GameStartSlider", (popup) => {
				GameStartSliderView gameStartView = popup.GetComponent<GameStartSliderView>();
				gameStartView.Configure(this);
				popup.Show();
			});
		}

		public string SliderText()
		{
			switch(levelType)
			{
			case LevelType.Boss:
				return string.Format(Singleton<AppStrings>.Instance.StringForKey("LEVEL_START:BOSS_MODE_TEXT"), numMoves);
			case LevelType.Drop:
				return string.Format(Singleton<AppStrings>.Instance.StringForKey("LEVEL_START:DROP_MODE_TEXT"), numMoves);
			case LevelType.Glass:
				return string.Format(Singleton<AppStrings>.Instance.StringForKey("LEVEL_START:GLASS_MODE_TEXT"), numMoves);
			case LevelType.Recipe:
				return string.Format(Singleton<AppStrings>.Instance.StringForKey("LEVEL_START:RECIPE_MODE_TEXT"), numMoves);
			}

			// Level types other than these four produce null.
			return null;
		}
	}
}

// The Unity player's part: the game scene (world map, board, screens), as ApplicationController and the objects it finds by tag imply.
using Belsavel.Ads.UI;
using Belsavel.Game;
using Belsavel.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		// The game context models of the levels and their progress (data: player/Levels.cs).
		static partial void AddGameModels(GameObject loader);

		// Each part's objects and the prefabs it loads by name: the map (player/Map.cs), the board (player/Board.cs), the dialogs (player/Dialogs.cs).
		static partial void BuildMap(GameObject worldMap);
		static partial void BuildBoard(GameObject game, GameObject boardController);
		static partial void BuildDebugPanel(GameObject canvas);
		static partial void RegisterMapPrefabs();
		static partial void RegisterBoardPrefabs();
		static partial void RegisterDialogPrefabs();

		// The services' scenes and prefabs: the environment selector, the content (player/Services.cs).
		static partial void RegisterServices();

		// The shop, energy and boosts (player/Economy.cs); quests, tutorials and notices (player/Quests.cs); social (player/Social.cs).
		static partial void RegisterEconomyPrefabs();
		static partial void RegisterQuestPrefabs();
		static partial void RegisterSocialPrefabs();

		private static void RegisterGamePrefabs()
		{
			RegisterMapPrefabs();
			RegisterBoardPrefabs();
			RegisterDialogPrefabs();
			RegisterServices();
			RegisterEconomyPrefabs();
			RegisterQuestPrefabs();
			RegisterSocialPrefabs();
		}

		private static void BuildGameScene()
		{
			GameObject camera = new GameObject("Main Camera");
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>().orthographic = true;
			GameObject mapCamera = new GameObject("WorldMapCamera");
			mapCamera.tag = "WorldMapCamera";
			mapCamera.AddComponent<Camera>();

			GameObject board = new GameObject("Board");
			board.tag = "Board";
			GameObject background = Child(board, "BoardBackground");
			background.tag = "BoardBackground";
			background.AddComponent<AppBackgroundController>();
			GameObject boardController = Child(board, "BoardController");
			boardController.tag = "BoardController";
			Child(boardController, "Slots");
			Child(boardController, "Border");
			boardController.AddComponent<Animator>();
			boardController.AddComponent<AppPuzzleBoard>();
			boardController.AddComponent<AppBorderController>();
			boardController.AddComponent<AppBoardController>();

			GameObject game = new GameObject("GameController");
			game.tag = "GameController";
			game.AddComponent<Animator>();
			game.AddComponent<AppPuzzleGame>();
			game.AddComponent<AppGameController>();
			BuildBoard(game, boardController);

			GameObject worldMap = new GameObject("WorldMap");
			worldMap.tag = "WorldMap";
			BuildMap(worldMap);

			GameObject canvas = new GameObject(ViewManagerRegistry.MainViewManagerName, typeof(RectTransform));
			GameObject uiCamera = new GameObject("UICamera");
			uiCamera.AddComponent<Camera>().orthographic = true;
			canvas.AddComponent<Canvas>().worldCamera = uiCamera.GetComponent<Camera>();
			canvas.AddComponent<ViewManager>();
			Child(canvas, ApplicationController.HUD_ROOT_VIEW_NAME).AddComponent<ViewManager>();
			canvas.AddComponent<PromotionAdInitialDialog>();
			BuildDebugPanel(canvas);

			GameObject application = new GameObject("ApplicationController");
			Animator states = application.AddComponent<Animator>();
			Host.AddAnimatorState(states, "Start");
			Host.AddAnimatorState(states, ApplicationStateBehaviourMap.stateName, ScriptableObject.CreateInstance<ApplicationStateBehaviourMap>());
			Host.AddAnimatorState(states, ApplicationStateBehaviourGame.stateName, ScriptableObject.CreateInstance<ApplicationStateBehaviourGame>());
			application.AddComponent<ApplicationController>();
			AddPreloaders(GameScene);
		}
	}
}

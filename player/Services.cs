// The Unity player's part: the services' scenes and models: the debug build's environment selector and the content package list.
using Belsavel.Core;
using Belsavel.Core.GameContext;
using Belsavel.Core.Initialization;
using Belsavel.S8Log;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		public const string SelectEnvironmentScene = "SelectEnvironment";

		static partial void RegisterServices()
		{
			Host.RegisterScene(SelectEnvironmentScene, BuildSelectEnvironmentScene);
			Host.RegisterPrefab("Prefabs/GameContextComponentLoader", BuildServicesGameContextComponentLoader);
		}

		// The analytics logger (internal to the game's assembly) lives with SharedInit, so it reads the tracking preference the login brings.
		private static void AddBootServices(GameObject sharedInit)
		{
			Child(sharedInit, "S8Logger").AddComponent(typeof(Category).Assembly.GetType("Belsavel.S8Log.S8Logger"));
		}

		// The game-context loader also holds the content package list (the model PackageManager's reporter reads).
		private static GameObject BuildServicesGameContextComponentLoader()
		{
			GameObject loader = BuildGameContextComponentLoader();
			Model<ContentPackages>(loader, "ContentPackages", CacheDataType.System);
			return loader;
		}

		// Loaded additively over the boot scene or the game: the current environment and a button for each.
		private static void BuildSelectEnvironmentScene()
		{
			GameObject canvas = new GameObject("EnvironmentSelector");
			canvas.AddComponent<Canvas>();
			EnvironmentSelector selector = canvas.AddComponent<EnvironmentSelector>();
			Serialize(selector, "_startupSceneName", BootScene);
			Serialize(selector, "_currentEnvLabel", Label(canvas, "CurrentEnvironment", ""));
			foreach (string environment in new[] { "Local", "DevQa", "WorkingQa", "StagingQa", "ExternalQa", "Prod", "Back" })
			{
				Host.AddPersistentListener(ButtonChild(canvas, environment + "Button", environment).onClick, selector, "OnClick" + environment);
			}
		}
	}
}

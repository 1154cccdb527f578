// The Unity player's part: the services' scenes and models: the debug build's environment selector and the content package list.
using Belsavel.Core;
using Belsavel.Core.GameContext;
using Belsavel.Core.Initialization;
using Belsavel.Game;
using Belsavel.PerformanceTracking;
using Belsavel.S8Log;
using TypeReferences;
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

		// The performance tracker tracks from its Awake (so the start-up time is measured); the analytics logger (internal to the game's assembly) and the local
		// notifications live with SharedInit, so they hear the login's game context and every pause.
		private static void AddBootServices(GameObject sharedInit)
		{
			GameObject performance = new GameObject("PerformanceTracker");
			performance.SetActive(false);
			Serialize(performance.AddComponent<PerformanceTracker>(), "_enableTrackingOnAwake", true);
			performance.SetActive(true);
			Child(sharedInit, "S8Logger").AddComponent(typeof(Category).Assembly.GetType("Belsavel.S8Log.S8Logger"));
			GameObject notifications = Child(sharedInit, "LocalNotificationManager");
			notifications.SetActive(false);
			notifications.AddComponent<LocalNotificationManager>().notificationCollector = new ClassTypeReference(typeof(AppLocalNotificationCollector));
			notifications.SetActive(true);
		}

		// The game-context loader also holds the content package list (the model PackageManager's reporter reads) and the prefab preload map (PrefabPreloader's settings by its key).
		private static GameObject BuildServicesGameContextComponentLoader()
		{
			GameObject loader = BuildGameContextComponentLoader();
			Model<ContentPackages>(loader, "ContentPackages", CacheDataType.System);
			Model<PrefabPreloadInfoMap>(loader, "PrefabPreloads", CacheDataType.System);
			return loader;
		}

		// The scene's preloading: a PrefabPreloader that pools the prefabs the preload map lists under the scene's name, and a FeaturePreloader over it whose progress the log shows.
		private static void AddPreloaders(string sceneName)
		{
			GameObject prefabs = new GameObject("PrefabPreloader");
			PrefabPreloader prefabPreloader = prefabs.AddComponent<PrefabPreloader>();
			prefabPreloader.gcPreloadKey = sceneName;
			prefabPreloader.preloadedPrefabs = new PreloadedPrefabEntry[0];
			GameObject features = new GameObject("FeaturePreloader");
			features.SetActive(false);
			FeaturePreloader featurePreloader = features.AddComponent<FeaturePreloader>();
			featurePreloader.preloadedFeatures = new[] { prefabs };
			featurePreloader.OnFeatureProgressUpdated.AddListener(progress => Debug.Log("player: preload progress " + progress));
			featurePreloader.OnFeaturesFinishedLoading.AddListener(() => Debug.Log("player: preload finished"));
			features.SetActive(true);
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

// The Unity player's part: the scenes and Resources prefabs the game loads by name, as its code implies (components and children only; art is blank).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Reflection;
using Belsavel.Core;
using Belsavel.Core.API;
using Belsavel.Core.AppConstants;
using Belsavel.Core.ChangeEvents;
using Belsavel.Core.GameContext;
using Belsavel.Core.Initialization;
using Belsavel.DisplayNotice.UI;
using Belsavel.Energy;
using Belsavel.Game;
using Belsavel.PerformanceTracking;
using Belsavel.QuestActions;
using Belsavel.Puzzle;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		/// <summary>
		/// The boot scene's name is "LoginScene"; the builder registered under it is
		/// BuildLoginScene.
		/// </summary>
		public const string BootScene = "LoginScene";
		public const string GameScene = "GameScene";

		public static void Register(Options options)
		{
			// The login builder closes over options, so the scene it builds reflects the parsed
			// server, scene and async-login settings.
			Host.RegisterScene(BootScene, () => BuildLoginScene(options));
			Host.RegisterScene("ConnectionErrorScene", BuildConnectionErrorScene);
			Host.RegisterScene(GameScene, BuildGameScene);
			Host.RegisterPrefab("Prefabs/GameContextComponentLoader", BuildGameContextComponentLoader);
			// Both managers are built once here and shared. PreLoginInit lists only the asset
			// manager, while PostLoginInit lists the asset manager and the quest action manager.
			GameObject assetManager = Host.BuildPrefab(() => new GameObject("AssetManager", typeof(AssetManager)));
			GameObject questActionManager = Host.BuildPrefab(() => new GameObject("QuestActionManager", typeof(QuestActionManager)));
			Host.RegisterPrefab("Prefabs/Initialization/Managers/PreLoginInit", () => BuildManagerGroup("PreLoginInit", assetManager));
			Host.RegisterPrefab("Prefabs/Initialization/Managers/PostLoginInit", () => BuildManagerGroup("PostLoginInit", assetManager, questActionManager));
			Host.RegisterPrefab("Prefabs/Dialogs/ConnectionErrorDialog", BuildConnectionErrorDialog);
			Host.RegisterPrefab("Prefabs/Dialogs/MandatoryNoticeDialog", BuildMandatoryNoticeDialog);
			RegisterGamePrefabs();
			RegisterCellBoard(options);
			// This runs after every registration above, so the resource manifest it writes lists
			// all named prefabs and assets recorded up to this point.
			Host.SetResourcesFolder(BuildResources());
		}

		private static void BuildLoginScene(Options options)
		{
			GameObject root = new GameObject("SharedInit");
			SharedInit sharedInit = root.AddComponent<SharedInit>();
			// The post-login scene is the --scene value, falling back to GameScene when none is
			// given.
			sharedInit.postLoginScene = options.Scene ?? GameScene;
			sharedInit.shouldLoginControllerUseAsync = options.AsyncLogin;
			Child(root, "StormAPI").AddComponent<StormAPI>();
			GameContextController gameContext = Child(root, "GameContextController").AddComponent<GameContextController>();
			// The change event controller is handed the same GameContextController created on the
			// line before.
			Child(root, "ChangeEventController").AddComponent<ChangeEventController>().gameContext = gameContext;
			Serialize(Child(root, "DownloadManager").AddComponent<DownloadManager>(), "_baseUrl", "http://" + options.Server + ":8888/content/");

			GameObject login = Child(root, "LoginController");
			login.tag = "LoginController";
			login.AddComponent<LoginController>();
			// AppInit and ConnectionErrorHandler are top-level objects, not children of
			// SharedInit.
			new GameObject("AppInit").AddComponent<AppInit>();
			new GameObject("ConnectionErrorHandler").AddComponent<ConnectionErrorHandler>();
			GameObject canvas = new GameObject("Canvas");
			canvas.AddComponent<Canvas>();
			Child(canvas, "ConnectionErrorController").AddComponent<ConnectionErrorController>();
			// AddBootServices (Services.cs) adds the performance tracker, analytics logger and
			// local notifications.
			AddBootServices(root);
		}

		private static void BuildConnectionErrorScene()
		{
			GameObject canvas = new GameObject("Canvas");
			ConnectionErrorPresenter presenter = canvas.AddComponent<ConnectionErrorPresenter>();
			presenter.canvas = canvas.AddComponent<Canvas>();
			// The error dialog prefab is built once, when the scene is built, and stored on the
			// presenter.
			presenter.dialogPrefab = Host.BuildPrefab(() =>
			{
				GameObject dialog = new GameObject("ConnectionErrorView");
				ConnectionErrorView view = dialog.AddComponent<ConnectionErrorView>();
				Serialize(view, "errorMsgText", Label(dialog, "ErrorMessage", ""));
				Host.AddPersistentListener(ButtonChild(dialog, "RetryButton", "Retry").onClick, view, "HandleRetryButtonPressed");
				return dialog;
			});
		}

		private static GameObject BuildGameContextComponentLoader()
		{
			GameObject loader = new GameObject("GameContextComponentLoader");
			loader.AddComponent<GameContextComponentLoader>();
			// Four models share the property name "UserInfo". Because the child name appends the
			// type name, they still get distinct children, for example "UserInfoAppUserInfo". The
			// energy manager's child is also tagged.
			Model<UserInfo>(loader, "UserInfo", CacheDataType.User);
			Model<AppUserInfo>(loader, "UserInfo", CacheDataType.User);
			Model<PuzzleUserInfo>(loader, "UserInfo", CacheDataType.User);
			Model<EnergyManager>(loader, "UserInfo", CacheDataType.User).gameObject.tag = "EnergyManager";
			Model<News>(loader, "News", CacheDataType.User);
			// The system data version model gets an extra GameContextCacheComponent whose private
			// _doNotCache is set to true.
			Serialize(Model<SystemDataVersion>(loader, "SystemDataVersion", CacheDataType.SDV).gameObject.AddComponent<GameContextCacheComponent>(), "_doNotCache", true);
			Model<SharedConstants>(loader, "AppConstants", CacheDataType.System);
			Model<AppConstants>(loader, "AppConstants", CacheDataType.System);
			Model<AppStrings>(loader, "AppStrings", CacheDataType.System);
			// These are partial hooks. If one of them has no implementation, C# drops its call,
			// and the loader simply lacks those models.
			AddGameModels(loader);
			AddQuestModels(loader);
			AddCellBoardModels(loader);
			return loader;
		}

		private static GameObject BuildManagerGroup(string name, params GameObject[] managers)
		{
			GameObject group = new GameObject(name);
			InitializableObjectManager manager = group.AddComponent<InitializableObjectManager>();
			// The params array of managers becomes the group's _objects, in the order given.
			Serialize(manager, "_objects", managers);
			return group;
		}

		// The assets the game loads by name through AssetManager ("name.prefab", "name.mat"): built into Resources and listed in the resource manifest.
		private static readonly Dictionary<string, AssetMetaInfo> _namedAssets = new Dictionary<string, AssetMetaInfo>();

		public static void RegisterNamedPrefab(string name, Func<GameObject> build)
		{
			Host.RegisterPrefab(name, build);
			// For "QuestsSlider", this stores key "QuestsSlider.prefab" with asset name
			// "QuestsSlider" in folder "Resources".
			_namedAssets[name + ".prefab"] = new AssetMetaInfo(name + ".prefab", name, "Resources", null, null, null);
		}

		public static void RegisterNamedAsset(string key, UnityEngine.Object asset)
		{
			// The registered name drops the extension. For example, key "Board.mat" is registered
			// as "Board".
			string name = Path.GetFileNameWithoutExtension(key);
			Host.RegisterAsset(name, asset);
			_namedAssets[key] = new AssetMetaInfo(key, name, "Resources", null, null, null);
		}

		// The asset manifests the build puts into Resources: the bootstrap bundle, the (empty) download location map and the resource manifest of the named assets.
		private static string BuildResources()
		{
			// The folder name includes the process id, so players running at the same time write
			// separate manifests. CreateDirectory also creates the parent folder.
			string folder = Path.Combine(Path.GetTempPath(), "program-player-resources-" + Environment.ProcessId);
			Directory.CreateDirectory(Path.Combine(folder, "Manifest"));
			File.WriteAllBytes(Path.Combine(folder, "androidBootstrapDependencyManifest.bytes"), new byte[0]);
			using (MemoryStream manifest = new MemoryStream())
			{
				// The asset bundle manifest is an empty dictionary, serialized with
				// BinaryFormatter in the same form as the resource manifest.
				new BinaryFormatter().Serialize(manifest, new Dictionary<string, AssetMetaInfo>());
				File.WriteAllBytes(Path.Combine(folder, "Manifest", "androidAssetBundleManifest.bytes"), manifest.ToArray());
			}
			using (MemoryStream manifest = new MemoryStream())
			{
				new BinaryFormatter().Serialize(manifest, _namedAssets);
				File.WriteAllBytes(Path.Combine(folder, "Manifest", "resourceManifest.bytes"), manifest.ToArray());
			}
			return folder;
		}

		private static GameObject BuildConnectionErrorDialog()
		{
			GameObject dialog = new GameObject("ConnectionErrorDialog");
			ConnectionErrorDialogView view = dialog.AddComponent<ConnectionErrorDialogView>();
			Label(dialog, "Message", "Connection error");
			// retryButton is a public field, so it is assigned directly instead of through
			// Serialize.
			view.retryButton = ButtonChild(dialog, "RetryButton", "Retry");
			Host.AddPersistentListener(view.retryButton.onClick, view, "OnRetryPressed");
			return dialog;
		}

		private static GameObject BuildMandatoryNoticeDialog()
		{
			GameObject dialog = new GameObject("MandatoryNoticeDialog");
			MandatoryNoticeView view = dialog.AddComponent<MandatoryNoticeView>();
			Serialize(view, "_titleText", Label(dialog, "Title", ""));
			Serialize(view, "_messageText", Label(dialog, "Message", ""));
			Button urlButton = ButtonChild(dialog, "UrlButton", "More");
			Serialize(view, "_urlButton", urlButton);
			Host.AddPersistentListener(urlButton.onClick, view, "OnUrlButtonPressed");
			return dialog;
		}

		private static T Model<T>(GameObject loader, string propertyName, CacheDataType cacheType) where T : MonoBehaviour
		{
			// The public fields propertyName and cacheType are set by reflection. If T has no
			// public field of either name, GetField returns null and SetValue throws.
			T model = Child(loader, propertyName + typeof(T).Name).AddComponent<T>();
			typeof(T).GetField("propertyName").SetValue(model, propertyName);
			typeof(T).GetField("cacheType").SetValue(model, cacheType);
			return model;
		}

		private static GameObject Child(GameObject parent, string name)
		{
			GameObject child = new GameObject(name);
			// Passing false keeps the child's local transform rather than its world position when
			// it is parented.
			child.transform.SetParent(parent.transform, false);
			return child;
		}

		private static Text Label(GameObject parent, string name, string text)
		{
			Text label = Child(parent, name).AddComponent<Text>();
			label.text = text;
			return label;
		}

		private static Button ButtonChild(GameObject parent, string name, string text)
		{
			GameObject child = Child(parent, name);
			// A button's caption lives on a "Label" child of the button object, not on the
			// button's own object.
			Label(child, "Label", text);
			return child.AddComponent<Button>();
		}

		// Sets a serialized private field, as Unity's scene and prefab loading does.
		private static void Serialize(object component, string field, object value)
		{
			// The loop walks up through base types because GetField does not return private fields
			// declared in a base class.
			for (Type type = component.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (info != null)
				{
					info.SetValue(component, value);
					return;
				}
			}
			// This is reached only when no type in the chain declares the field.
			throw new MissingFieldException(component.GetType().Name, field);
		}
	}
}

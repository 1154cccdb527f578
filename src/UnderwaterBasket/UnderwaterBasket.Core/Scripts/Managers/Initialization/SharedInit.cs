/*
 * Drives app startup: sets the frame rate and core managers, initializes the API and game context,
 * optionally restores cached state, then logs in and advances to postLoginScene once the
 * post-login managers finish. Start stops early, without logging in, if the StormAPI,
 * GameContextController or ChangeEventController child is missing. Two paths reach post-login
 * setup: a login success, or a full offline cache when login runs asynchronously or fails
 * synchronously. The _sharedInitFinished and _advancedToGame flags make the finish event and the
 * scene change happen at most once per instance, even when both paths run.
 */
using System;
using UnityEngine;
using Belsavel.Core.API;
using Belsavel.Core.Protobuf;
using Belsavel.PerformanceTracking;
using Belsavel.Core.GameContext;
using Belsavel.Core.ChangeEvents;
using Belsavel.Quests;

namespace Belsavel.Core.Initialization
{

public class SharedInit : MonoBehaviour
{
    public bool shouldLoginControllerUseAsync;

    private bool _advancedToGame;

    public string postLoginScene;

    public bool offlineMode;

    public bool loadedFullOfflineCache = false;

    public bool skipLoadingFromCache = false;

    private bool _sharedInitFinished;

    public delegate void SharedInitFinishedCallback();
    /// <summary>
    /// Both static events start with a no-op delegate, so raising them with no subscribers does not
    /// throw.
    /// </summary>
    public static event SharedInitFinishedCallback OnSharedInitFinished = () => {};

    public static event Action OnAdvancedToGame = () => {};

    /// <summary>
    /// The static constructor runs before the first SharedInit is created, so protobuf
    /// serialization is set up before any message is read.
    /// </summary>
    static SharedInit()
    {
        ProtobufTemplateManager.InitSerialization();
    }

    private void Start()
    {
        StartTracking();

        Application.targetFrameRate = 60;

        loadedFullOfflineCache = false;

        QuestManager.Instance.Initialize();

        PushNotificationManager.Instance.Initialize();

        // The environment picker scene is added only in debug builds whose AppConfig has no custom
        // serialized fields, and only when that scene is in the build.
        if (Debug.isDebugBuild && 
            !AppConfig.Instance.HasCustomSerializedFields() && 
            Application.CanStreamedLevelBeLoaded("SelectEnvironment"))
        {
            Application.LoadLevelAdditive("SelectEnvironment");
        }

        StormAPI api = gameObject.GetComponentInChildren<StormAPI>();
        if (api == null)
        {
            return;
        }

        api.Init();

        GameContextController gcController = gameObject.GetComponentInChildren<GameContextController>();
        if (gcController == null)
        {
            return;
        }

        GameObject componentLoader = GameObject.Instantiate(Resources.Load("Prefabs/GameContextComponentLoader")) as GameObject;
        if(componentLoader != null)
        {
            GameContextComponentLoader loader = componentLoader.GetOrAddComponent<GameContextComponentLoader>();
            componentLoader.transform.parent = transform;
            loader.LoadComponents(gcController);
        }

        InitializableObjectManager.InstantiateAndInitializeObjects("Prefabs/Initialization/Managers/PreLoginInit", false, transform);

        gcController.Init();

        // loadedFullOfflineCache stays false when cache loading is skipped, which turns off both
        // offline fallbacks below.
        if (!skipLoadingFromCache)
        {
            loadedFullOfflineCache = gcController.TryLoadFromCache(shouldLoginControllerUseAsync);
        }

        ChangeEventController changeEventController = gameObject.GetComponentInChildren<ChangeEventController>();
        if (changeEventController == null)
        {
            return;
        }

        changeEventController.RestoreCachedChangeEvents();

        SendPreviousConnectionErrorChangeEventIfNecessary();

        // Handlers are attached before Login() so that a result raised during that call is still
        // handled.
        LoginController.OnLoginSuccess += HandleOnLoginSuccess;
        LoginController.OnLoginError += HandleOnLoginError;

        LoginController.Instance.Login();
        LoginController.Instance.UseAsyncLogin = shouldLoginControllerUseAsync;

        // With a full cache and async login the game advances right away. A later login success
        // runs PostLoginInit again, with its second argument true.
        if (loadedFullOfflineCache && shouldLoginControllerUseAsync)
        {
            LoadedFullCache();
        }
    }

    private void LoadedFullCache()
    {
        InitializableObjectManager.InstantiateAndInitializeObjects("Prefabs/Initialization/Managers/PostLoginInit", false, transform, AdvanceToGame);
        SharedInitFinished();
    }

    private void SharedInitFinished()
    {
        if (_sharedInitFinished)
        {
            return;
        }

        _sharedInitFinished = true;

        OnSharedInitFinished();
        BugsnagExtensions.Instance.LeaveCriticalEvent("SharedInitFinished");
    }

    private void OnDestroy()
    {
        LoginController.OnLoginSuccess -= HandleOnLoginSuccess;
        LoginController.OnLoginError -= HandleOnLoginError;
    }

    private void HandleOnLoginSuccess(IAPIRequest request, ResponseMessage response)
    {
        InitializableObjectManager.InstantiateAndInitializeObjects("Prefabs/Initialization/Managers/PostLoginInit", true, transform, AdvanceToGame);

        SharedInitFinished();
    }

    /// <summary>
    /// Without a full cache, a login error only ends the startup timing and the app stays here.
    /// With a full cache and synchronous login, it falls back to the cached data. With async login,
    /// the cache path already ran in Start.
    /// </summary>
    private void HandleOnLoginError(IAPIRequest request, ResponseMessage response)
    {
        if (!loadedFullOfflineCache)
        {
            EndTracking();
        }
        else
        {
            //if logincontroller is using a synchrnous call, give up and adv to game
            if (!shouldLoginControllerUseAsync)
            {
                LoadedFullCache();    
            }
        }
    }

    private void AdvanceToGame()
    {
        if (_advancedToGame)
        {
            return;
        }

        _advancedToGame = true;

        Console.PrintWarning("Advancing from SharedInit to " + postLoginScene);

        // OnAdvancedToGame is raised only when a scene name is set; the startup timing ends either
        // way.
        if (!string.IsNullOrEmpty(postLoginScene))
        {
            Application.LoadLevel(postLoginScene);
            OnAdvancedToGame();
        }

        EndTracking();
    }

    private void StartTracking()
    {
        if (PerformanceTracker.PerfTracker != null)
        {
            PerformanceTracker tracker = PerformanceTracker.PerfTracker;
            tracker.StartTrackingKey(SharedTrackingKeys.kStartupTrackingKey);
        }
    }

    private void EndTracking()
    {
        if (PerformanceTracker.PerfTracker != null)
        {
            PerformanceTracker tracker = PerformanceTracker.PerfTracker;
            tracker.EndTrackingKey(SharedTrackingKeys.kStartupTrackingKey);
        }
    }

    private void SendPreviousConnectionErrorChangeEventIfNecessary()
    {
        // The static error stored by ConnectionErrorHandler survives the scene reload. For
        // example, a stored code of 42 becomes the change event identifier "connectionError:42".
        if (ConnectionErrorHandler.lastErrorMessage == null)
        {
            return;
        }

        int lastErrorCode = ConnectionErrorHandler.lastErrorMessage.code;
        string identifier = "connectionError:" + lastErrorCode;

        ConnectionErrorChangeEventMessage eventMessage = new ConnectionErrorChangeEventMessage(identifier);
        ChangeEventController.Instance.AddChangeEvent(eventMessage);
    }
}

}

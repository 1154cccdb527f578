/*
 * Drives the top-level switch between the world map and a puzzle level, and keeps cameras matched
 * to device orientation. Navigation goes through an Animator state machine. TransitionToGame and
 * TransitionToMap store the target level and region in fields and request a state. The state
 * behaviours, which receive this controller in Awake, then call SetupGame or SetupMap. Those calls
 * read the stored fields and toggle which of the game controller and map is active. Awake also
 * wires audio volume, orientation and quest UI. Start picks the first destination and starts
 * package downloads.
 */
using System;
using System.Collections;
using Belsavel.Audio;
using Belsavel.Core;
using Belsavel.Core.API;
using Belsavel.InputHandling;
using Belsavel.Puzzle;
using Belsavel.Social;
using Belsavel.UI;
using Soomla.Profile;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Belsavel.Game
{

public class ApplicationController : Singleton<ApplicationController>
{
    /// <summary>
    /// Orientation presets applied in OnDeviceOrientationChanged: field of view for the perspective
    /// map camera, orthographic size for the main camera.
    /// </summary>
    public const float MAP_CAMERA_FOV_PORTRAIT = 50f;
    public const float MAP_CAMERA_FOV_LANDSCAPE = 40f;
    public const float MAIN_CAMERA_SIZE_PORTRAIT = 8f;
    public const float MAIN_CAMERA_SIZE_LANDSCAPE = 5f;
    public static string HUD_ROOT_VIEW_NAME = "HUDRoot";

    public bool inLevelEditor;

    /// <summary>
    /// Initialized with empty delegates so SetupGame and SetupMap can raise them without a null
    /// check when nobody subscribes.
    /// </summary>
    public static event Action OnApplicationDidEnterMap = () => { };

    public static event Action OnApplicationDidEnterGame = () => { };

    // Animator Constants
    public Vector3 MAIN_CAMERA_POSITION_PORTRAIT = new Vector3(0.0f, 0.1f, -12f);
    /// <summary>
    /// Public instance fields, so values serialized on the component can replace these
    /// initializers.
    /// </summary>
    public Vector3 MAIN_CAMERA_POSITION_LANDSCAPE = new Vector3(-0.8f, -1.4f, -12f);

    // Animator interface
    public bool _firstLoad = true;

    // Controller/Animator state information
    private Animator _animator;

    private Camera _mainCamera;
    private Camera _mapCamera;

    private WorldMapRegionsController _worldMapRegionsController;

    private AppGameController _gameController;

    /// <summary>
    /// Set by TransitionToGame and consumed later by SetupGame; the region id also drives the
    /// background chosen on orientation changes.
    /// </summary>
    private AppLevelDataMessage _selectedLevelData;

    private IDisposable _questUIDisposer;

    private int _selectedLevelRegionId;
    /// <summary>
    /// Level to load or open on the map; 0 means none, and OpenLevelOnMap resets it to 0 after use.
    /// </summary>
    private int _levelIdToOpen;

    /// <summary>
    /// Decides whether activating the map presents the world map view; Start clears it for
    /// returning players, and TransitionToGame sets it again.
    /// </summary>
    private bool _shouldLoadWorldMapView = true;

    /// <summary>
    /// Queue used to prewarm level sounds; SetupMap stops and empties it.
    /// </summary>
    public AsyncProcessor asyncProcessor = new AsyncProcessor();

    /// <summary>
    /// Does nothing when no game controller was found; otherwise resumes the main camera whether
    /// activating or deactivating.
    /// </summary>
    private void SetGameActive(bool value)
    {
        if (_gameController != null)
        {
            _mainCamera.Resume();
            _gameController.SetActive(value);
        }
    }

    /// <summary>
    /// The map view is presented only when activating and only if _shouldLoadWorldMapView allows
    /// it.
    /// </summary>
    private void SetWorldMapActive(bool value)
    {
        if (_worldMapRegionsController != null)
        {
            _worldMapRegionsController.MapIsActive = value;

            if (value && _shouldLoadWorldMapView)
            {
                WorldMapViewController.Present(new WorldMapViewController());
            }

            _mapCamera.Resume();
            _worldMapRegionsController.gameObject.SetActive(value);
        }
    }

    public bool IsGameActive()
    {
        return _gameController != null && _gameController.isActiveAndEnabled;
    }

    #region Private Initialization Methods
    /// <summary>
    /// The main camera is required, because GetComponent is called on the tag lookup without a null
    /// check. The map camera, world map and game controller are optional and stay null if untagged.
    /// </summary>
    void Awake()
    {
        // Animator Initialization
        _animator = GetComponent<Animator>();

        _mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();

        GameObject mapCameraObj = GameObject.FindGameObjectWithTag("WorldMapCamera");
        if (mapCameraObj != null)
        {
            _mapCamera = mapCameraObj.GetComponent<Camera>();
        }

        GameObject worldMapObj = GameObject.FindGameObjectWithTag("WorldMap");
        if (worldMapObj != null)
        {
            _worldMapRegionsController = worldMapObj.GetComponent<WorldMapRegionsController>();
        }

        GameObject gameObj = GameObject.FindGameObjectWithTag("GameController");
        if (gameObj != null)
        {
            _gameController = gameObj.GetComponent<AppGameController>();
        }

        // Gives each state behaviour on the animator a back-reference so states can call
        // SetupGame, SetupMap and the loading coroutines.
        ApplicationStateBehaviour[] behaviors = _animator.GetBehaviours<ApplicationStateBehaviour>();
        foreach (ApplicationStateBehaviour behaviour in behaviors)
        {
            behaviour.applicationController = this;
        }

        // The controller is created AFTER UserInfo (see BootstrapController), so the default
        // values in the controller don't have a chance to get set.
        if (UserInfo.IsAvailable())
        {
            Singleton<AudioController>.Instance.SetMasterVolumeMusic(UserInfo.Instance.MusicSoundEnabled ? 1 : 0);
            Singleton<AudioController>.Instance.SetMasterVolumeSFX(UserInfo.Instance.EffectsSoundEnabled ? 1 : 0);
        }
        
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        Screen.autorotateToPortraitUpsideDown = false;
        Screen.autorotateToPortrait = true;
        // Applies the current orientation once immediately, so cameras are correct before the
        // first change event arrives.
        OnDeviceOrientationChanged();
        Singleton<DeviceOrientationEventManager>.Instance.DeviceOrientationChanged += OnDeviceOrientationChanged;

        var touchInput = Singleton<TouchInput>.Instance;
        
        ProfileEvents.OnSoomlaProfileInitialized += ShowAppStartDialog;
        
        // Kept so OnDestroy can dispose the quest UI setup.
        _questUIDisposer = Singleton<QuestUIManager>.Instance.Initialize();
    }

    void Start()
    {
        // This should be done before loading world maps or levels.
        Singleton<ViewPresentationManager>.Instance.Initialize();

        // The level editor skips navigation, package downloading and auto-login; only view
        // presentation is initialized.
        if (inLevelEditor)
        {
            return;
        }

        // A player with no progress on level 1 goes straight into level 1, region 1; anyone else
        // starts on the map.
        if (!Singleton<PuzzleLevelProgressDictionary>.Instance.HasProgress(1))
        {
            // Tutorial
            TransitionToGame(1, 1);
        }
        else
        {
            // Don't load map if level progress is available at startup.
            _shouldLoadWorldMapView = false;
            TransitionToMap();
        }

        // Set package reporter.
        Singleton<PackageManager>.Instance.RegisterPackageReporter(new AppPackageReporter());
        Singleton<PackageManager>.Instance.RegisterPackageManagerAssistant(new DefaultPackageManagerAssistant());
        Singleton<PackageManager>.Instance.StartDownloading();
        
        // Authenticates the social platform with a null callback when the constants enable
        // auto-login.
        if (AppConstants.Instance.AutoLoginSocialPlatform())
        {
            SocialPlatformUtils.Instance.Authenticate(null);
        }
    }

    protected override void OnDestroy()
    {
        Singleton<DeviceOrientationEventManager>.Instance.DeviceOrientationChanged -= OnDeviceOrientationChanged;
        
        ProfileEvents.OnSoomlaProfileInitialized -= ShowAppStartDialog;
        
        if (_questUIDisposer != null)
        {
            _questUIDisposer.Dispose();
        }
    }

    #endregion

    private void ShowAppStartDialog()
    {
        AppFacebookHelper.Instance.ShowAppStartDialog();
    }
    
    #region Utility Methods
    /// <summary>
    /// Silently does nothing when the dictionary entry is not an AppLevelDataMessage, since the
    /// as-cast yields null.
    /// </summary>
    public void TransitionToGame(int levelId, int regionId)
    {
        AppLevelDataMessage levelDataMessage = Singleton<PuzzleLevelDataDictionary>.Instance[levelId] as AppLevelDataMessage;
        if (levelDataMessage != null)
        {
            TransitionToGame(levelDataMessage, regionId);
        }
    }

    public void TransitionToGame(AppLevelDataMessage levelDataMessage, int regionId)
    {
        // Re-enabled so that leaving this level for the map presents the map view again.
        _shouldLoadWorldMapView = true;

        _selectedLevelData = levelDataMessage;
        _selectedLevelRegionId = regionId;

        StateMachineUtils.TransitionToState(_animator, ApplicationStateBehaviourGame.stateName);
    }

    /// <summary>
    /// With the default 0, the map loads without opening any level afterwards.
    /// </summary>
    public void TransitionToMap(int levelId = 0)
    {
        _levelIdToOpen = levelId;

        StateMachineUtils.TransitionToState(_animator, ApplicationStateBehaviourMap.stateName);
    }

    /// <summary>
    /// Compares only the base layer (index 0) by short-name hash.
    /// </summary>
    public bool IsCurrentState(string stateName)
    {
        return _animator.GetCurrentAnimatorStateInfo(0).shortNameHash == Animator.StringToHash(stateName);
    }

    public IEnumerator WorldMapLoadCompletionCoroutine()
    {
        return _worldMapRegionsController.LoadingCompleted();
    }
    
    public IEnumerator GameLoadCompletionCoroutine()
    {
        return _gameController.LoadingCompleted();
    }
    
    /// <summary>
    /// Sound prewarming is queued first; then game and map visibility are swapped, and the region
    /// background is set before the level is built from the stored data.
    /// </summary>
    public void SetupGame()
    {
        PrewarmSounds();

        SetGameActive(true);
        SetWorldMapActive(false);

        _gameController.SetupBackgroundForRegion(_selectedLevelRegionId);
        _gameController.SetupForLevel(_selectedLevelData);

        OnApplicationDidEnterGame();
    }

    /// <summary>
    /// Stops and empties the prewarm queue, so sound loads queued by SetupGame do not continue on
    /// the map.
    /// </summary>
    public void SetupMap()
    {
        // Stop prewarming
        asyncProcessor.Active = false;
        asyncProcessor.Clear();

        SetGameActive(false);
        SetWorldMapActive(true);

        _worldMapRegionsController.LoadLevel(_levelIdToOpen, false);

        OnApplicationDidEnterMap();
    }
    
    /// <summary>
    /// For example, TransitionToMap(12) makes SetupMap load level 12 and this call open it; the
    /// reset to 0 stops a later call reopening it.
    /// </summary>
    public void OpenLevelOnMap(bool openDialog = false)
    {
        _worldMapRegionsController.CheckForPushNotificationPermissions();
        
        if (_levelIdToOpen > 0)
        {
            _worldMapRegionsController.OpenLevel(_levelIdToOpen, openDialog);
        }

        _levelIdToOpen = 0;
    }
    
    #endregion

    /// <summary>
    /// The map camera is optional, but the main camera and game controller are used without checks.
    /// The background is refreshed for the stored region, which is 0 until a level has been
    /// selected.
    /// </summary>
    private void OnDeviceOrientationChanged()
    {
        if (DeviceUtils.IsGamePortraitOrientation())
        {
            if (_mapCamera != null)
            {
                _mapCamera.fieldOfView = MAP_CAMERA_FOV_PORTRAIT;
            }

            _mainCamera.orthographicSize = MAIN_CAMERA_SIZE_PORTRAIT;
            _mainCamera.transform.position = MAIN_CAMERA_POSITION_PORTRAIT;
        }
        else
        {
            if (_mapCamera != null)
            {
                _mapCamera.fieldOfView = MAP_CAMERA_FOV_LANDSCAPE;
            }

            _mainCamera.orthographicSize = MAIN_CAMERA_SIZE_LANDSCAPE;
            _mainCamera.transform.position = MAIN_CAMERA_POSITION_LANDSCAPE;
        }
        
        _gameController.SetupBackgroundForRegion(_selectedLevelRegionId);
    }

    /// <summary>
    /// Clears the queue first, so repeated calls do not stack duplicate loads.
    /// </summary>
    public void PrewarmSounds()
    {
        asyncProcessor.Active = false;
        asyncProcessor.Clear();
        asyncProcessor.AddProcess(new AudioLoadingProcess("sfx_swap_valid.wav"));
        asyncProcessor.AddProcess(new AudioLoadingProcess("sfx_swap_invalid.wav"));
        asyncProcessor.AddProcess(new AudioLoadingProcess("sfx_match_1.wav"));
        asyncProcessor.AddProcess(new AudioLoadingProcess("sfx_match_2.wav"));
        asyncProcessor.AddProcess(new AudioLoadingProcess("sfx_match_3.wav"));
        asyncProcessor.AddProcess(new AudioLoadingProcess("sfx_match_4.wav"));
        asyncProcessor.AddProcess(new AudioLoadingProcess("sfx_piece_drop.wav"));
        asyncProcessor.AddProcess(new AudioLoadingProcess("sfx_specialpiece_create.wav"));
        asyncProcessor.AddProcess(new AudioLoadingProcess("sfx_firework_hit.wav"));
        asyncProcessor.AddProcess(new AudioLoadingProcess("sfx_firework_launch.wav"));
        asyncProcessor.AddProcess(new AudioLoadingProcess("sfx_goalpiece_collect.wav"));
        asyncProcessor.AddProcess(new AudioLoadingProcess("sfx_blaster_activate.wav"));
        asyncProcessor.AddProcess(new AudioLoadingProcess("sfx_score_star.wav"));
        asyncProcessor.AddProcess(new AudioLoadingProcess("bg_level_win.wav"));
    }
}
}

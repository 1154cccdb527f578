/*
 * Drives a vertically scrolling world map split into pages, each shown in a table view as a tail
 * cell, then one cell per region of the page in reverse order, then a head cell on every page
 * except the first. The level data supplies page-to-region and region-to-level lists, and the
 * reverse lookups are rebuilt lazily from them each time the hierarchy is reloaded. LoadPage picks
 * the page and a pending level, and LoadPageData resets the per-page caches and feeds the table.
 * Each cell then loads its prefab asynchronously, records node and vignette positions for the
 * scroll routines, and decrements a counter that LoadingCompleted waits on. Deferred ids for the
 * level to scroll to, the vignette to unlock and the dialog to open are each consumed once when
 * their moment arrives, while regions whose package is still downloading show a placeholder until
 * a polling coroutine reloads the table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Belsavel.UI;
using Belsavel.Core;
using Belsavel.Core.GameContext;
using Belsavel.Audio;
using Belsavel.Energy;
using Belsavel.Levels;
using Belsavel.Puzzle;

using UnityEngine;

namespace Belsavel.Game
{
    public class WorldMapRegionsController : MonoBehaviour, ITableViewDataSource
    {
        /// <summary>
        /// Local position given to the table view's object by OnDeviceOrientationChanged; one value
        /// for portrait and one for landscape.
        /// </summary>
        public Vector3 tablePositionPortrait = new Vector3(0f, 450f, 900f);
        public Vector3 tablePositionLandscape = new Vector3(0f, 760f, 780f);

        [SerializeField]
        private VerticalTableView _tableView;

        /// <summary>
        /// Every cell is this wide, and a region whose loaded prefab reports no positive height is
        /// sized with LEVEL_REGION_HEIGHT.
        /// </summary>
        public const float LEVEL_REGION_WIDTH = 1080f;
        public const float LEVEL_REGION_HEIGHT = 3840f;

        /// <summary>
        /// Width of each region's sorting-order band; GetRegionSortingOrder multiplies by it, so
        /// objects in one region are expected to fit inside 100 consecutive orders.
        /// </summary>
        public const int MAX_OBJECTS_PER_REGION = 100;

        /// <summary>
        /// Cell heights for the page head (last cell, pages after the first) and the page tail
        /// (cell 0); PAGE_TAIL_HEIGHT is also the scroll offset where the first region cell starts.
        /// </summary>
        public const float PAGE_HEAD_HEIGHT = 1600f;
        public const float PAGE_TAIL_HEIGHT = 3400f;

        /// <summary>
        /// Doubles as the prefix of region prefab names and as the sorting layer given to the
        /// current-node particles.
        /// </summary>
        public const string SORTING_LAYER_NAME = "WorldMapRegion";
        public const string LEVEL_NODE_TAG = "WorldMapLevelNode";
        public const string LEVEL_VIGNETTE_TAG = "WorldMapLevelVignette";
        public const string PAGE_NODE_HEAD_TAG = "WorldMapPageNodeHead";
        public const string PAGE_NODE_TAIL_TAG = "WorldMapPageNodeTail";

        /// <summary>
        /// Page ids in ascending order, so next and previous page are neighbours in this array.
        /// </summary>
        private int[] _pageIds;

        private Dictionary<int, List<int>> _pageRegionIds;
        /// <summary>
        /// Reverse of _pageRegionIds, built on first use by GetRegionPageId; null means it must be
        /// rebuilt.
        /// </summary>
        private Dictionary<int, int> _regionPageIds;

        private Dictionary<int, List<int>> _regionLevelIds;
        /// <summary>
        /// Reverse of _regionLevelIds, built on first use by GetLevelRegionId; null means it must
        /// be rebuilt.
        /// </summary>
        private Dictionary<int, int> _levelRegionIds;
        
        /// <summary>
        /// Filled while region prefabs of the current page are set up and cleared by LoadPageData,
        /// so they only ever describe the loaded page. Keys are level ids, and positions are local
        /// y values inside the owning region.
        /// </summary>
        private Dictionary<int, WorldMapVignetteController> _pageVignetteControllers = new Dictionary<int, WorldMapVignetteController>();
        private Dictionary<int, float> _pageVignettePositions = new Dictionary<int, float>();
        private Dictionary<int, float> _levelNodePositions = new Dictionary<int, float>();
        /// <summary>
        /// Heights measured from loaded region prefabs, kept across pages; GetRegionHeight falls
        /// back to LEVEL_REGION_HEIGHT for regions not yet loaded.
        /// </summary>
        private Dictionary<int, float> _regionHeights = new Dictionary<int, float>();

        /// <summary>
        /// -1 marks that no page has been loaded yet, which sends the first LoadPage call down its
        /// initial-load branch.
        /// </summary>
        private int _currentPageId = -1, _currentPageRegionCount;
        /// <summary>
        /// Deferred level ids; 0 means nothing is pending, because IsValidLevelId rejects anything
        /// not above 0.
        /// </summary>
        private int _currentLevelId, _pendingLevelId, _dialogToOpenLevelId, _vignetteToUnlockLevelId;

        private int[] _levelIds;

        private const float HIDE_LOADING_SCREEN_FALLBACK_TIME_HIGH_END = 2.0f;
        /// <summary>
        /// Number of table cells whose prefab has not finished loading. It starts at int.MaxValue
        /// so LoadingCompleted waits on its timer until LoadPageData sets the real count.
        /// </summary>
        private int _regionsPendingLoading = int.MaxValue;
        /// <summary>
        /// Seconds LoadingCompleted still waits before giving up on the counter; reset to 2 after
        /// each wait.
        /// </summary>
        private float _regionsWaitingTime = HIDE_LOADING_SCREEN_FALLBACK_TIME_HIGH_END;

        private WaitForEndOfFrame _waitForEndOfFrameEnumerator = new WaitForEndOfFrame();

        private const float CURRENT_NODE_PARTICLES_SCALE = 1f;
        private const float CURRENT_NODE_PARTICLES_SCALE_MIN = 0.01f;
        private GameObject _currentNodeParticlesObject;

        /// <summary>
        /// Shared 4-second wait between download checks in LoadRegionAfterDownloading.
        /// </summary>
        private WaitForSeconds _downloadEnumerator = new WaitForSeconds(4);
        /// <summary>
        /// Set while a LoadRegionAfterDownloading loop runs, so a second start exits at once
        /// instead of polling in parallel.
        /// </summary>
        private bool _pollingForRegionDownloads;
        /// <summary>
        /// Package names waiting for download. Entries are added in GetCellForIndexInTableView and
        /// removed once PackageManager reports them downloaded.
        /// </summary>
        private List<string> _regionsToDownload = new List<string>();

        private bool _isActive = true;

        #region ITableViewDataSource

        private const float SCROLL_SPEED_MAX = 20;
        private const float SCROLL_SLOW_DOWN = 100;

        /// <summary>
        /// Region count of the current page plus the tail cell and, except on the first page, the
        /// head cell; e.g. a middle page with 3 regions gives 5 cells.
        /// </summary>
        int ITableViewDataSource.GetNumberOfCellsForTableView(TableViewBase tableView)
        {
            return _currentPageRegionCount + RegionCountPadding;
        }

        Vector2 ITableViewDataSource.GetSizeForCellInTableView(TableViewBase tableView, int index)
        {
            // Cell 0 is always the page tail, whatever the page.
            if (index == 0)
            {
                return new Vector2(LEVEL_REGION_WIDTH, PAGE_TAIL_HEIGHT);
            }
            else if (!IsFirstPage(_currentPageId) && IsLastTableCell(tableView, index))
            {
                return new Vector2(LEVEL_REGION_WIDTH, PAGE_HEAD_HEIGHT);
            }

            // Region cells use the measured height when known, so a reload after
            // SetupWorldMapRegion has measured a prefab picks up the real size.
            int regionId = GetTableCellRegionId(tableView, index);
            float regionHeight = GetRegionHeight(regionId);
            
            return new Vector2(LEVEL_REGION_WIDTH, regionHeight);
        }

        GameObject ITableViewDataSource.GetCellForIndexInTableView(TableViewBase tableView, int index)
        {
            // The holder name includes the index, so the table only hands back a cached cell that
            // was built for the same position.
            string holderName = "RegionHolder_" + index;

            GameObject region = tableView.GetReusableCell(holderName);
            // A reused cell already holds its loaded content and returns as is; only new holders
            // load a prefab and later decrement _regionsPendingLoading.
            if (region == null)
            {
                region = new GameObject(holderName, typeof(RectTransform));

                if (index == 0)
                {
                    // create the tail for the page
                    bool isLastPage = IsLastPage(_currentPageId);
                    string regionName = isLastPage ? "WorldMapEnd" : "WorldMapPageEndTail";

                    PrefabLoader.InstantiateOnObject(region, regionName, delegate(GameObject loadedObject)
                    {
                        // Offsets the loaded tail prefab inside its holder by a fixed amount.
                        loadedObject.transform.localPosition = new Vector3(0f, -2380f, 0f);

                        // if we are not at the end of the list, setup next page info
                        if (!isLastPage)
                        {
                            PageTailView pageTail = loadedObject.GetComponent<PageTailView>();
                            if (pageTail != null)
                            {
                                // The tail of a page that is not the last gets the next page id so
                                // it can offer moving forward.
                                int nextPageId = GetNextPageId(_currentPageId);
                                pageTail.SetupForPage(this, _currentPageId, nextPageId);
                            }
                        }

                        // Each load callback, whatever the cell kind, decrements the pending count
                        // that LoadingCompleted waits on.
                        _regionsPendingLoading--;
                    });
                }
                else if (!IsFirstPage(_currentPageId) && IsLastTableCell(tableView, index))
                {
                    // this is the head of this page

                    PrefabLoader.InstantiateOnObject(region, "WorldMapPageEndHead", delegate(GameObject loadedObject)
                    {
                        PageHeadView pageHead = loadedObject.GetComponent<PageHeadView>();
                        if (pageHead != null)
                        {
                            // The head points back to the previous page in sorted page order.
                            int previousPageId = GetPreviousPageId(_currentPageId);
                            pageHead.SetupForPage(this, _currentPageId, previousPageId);
                        }

                        _regionsPendingLoading--;
                    });
                }
                else
                {
                    int regionId = GetTableCellRegionId(tableView, index);
                    float regionHeight = GetRegionHeight(regionId);
                    string regionName = GetRegionName(regionId);

                    // Package names use at least two digits: region 7 gives "region_07" and the
                    // prefab "WorldMapRegion07".
                    string packageName = "region_" + regionId.ToString("00");

                    // The real prefab loads when its package is downloaded or when no such package
                    // exists; only an existing package that is not downloaded yet gets the
                    // placeholder.
                    if (PackageManager.Instance.IsDownloaded(packageName) || !PackageManager.Instance.PackageExists(packageName))
                    {
                        PrefabLoader.InstantiateOnObject(region, regionName, delegate(GameObject loadedObject)
                        {
                            RectTransform rect = loadedObject.transform as RectTransform;
                            // A prefab with no positive rect height leaves the cached height
                            // untouched, so the cell keeps its current size.
                            if (rect != null && rect.rect.height > 0)
                            {
                                // The table has already sized this cell with the old value (3840
                                // before the first load). If the prefab is, say, 4200 high, a
                                // relayout is scheduled so the cell and every cell after it move
                                // to fit.
                                if (rect.rect.height != regionHeight)
                                {
                                    // reload table layout if region height changed
                                    CoroutineHelper.StartCoroutine(RefreshTableLayout());
                                }

                                // Stored after the comparison, so the next
                                // GetSizeForCellInTableView call returns the measured height.
                                _regionHeights[regionId] = rect.rect.height;
                            }

                            // Runs after the height is cached, because SetupWorldMapRegion reads
                            // GetRegionHeight when it places clouds.
                            SetupWorldMapRegion(loadedObject, regionId);

                            _regionsPendingLoading--;
                        });
                    }
                    else
                    {
                        // add package to list and scheduled to download
                        PackageManager.Instance.AddPackageNameAndStartDownloading(packageName);

                        region.name = "Empty Region";
                        PrefabLoader.InstantiateOnObject(region, "WorldMapRegion_empty", delegate(GameObject loadedObject)
                        {
                            _regionsPendingLoading--;
                        });

                        // add package to the list of regions that are being polled for downloading
                        const bool inMainThread = false;
                        // Each package is added to the polling list once, even if several cells
                        // ask for it.
                        if (!_regionsToDownload.Contains(packageName))
                        {
                            _regionsToDownload.Add(packageName);
                            // Starting the poll again is harmless: LoadRegionAfterDownloading
                            // exits at once if a loop is already running.
                            CoroutineHelper.StartCoroutine(LoadRegionAfterDownloading(), null, inMainThread);
                        }
                    }
                }
            }
            return region;
        }

        #endregion

        #region Unity

        // Use this for initialization
        private void Start()
        {
            // Places the table before the first page is loaded, then subscribes so later
            // orientation changes move it too.
            OnDeviceOrientationChanged();
            AddListeners();
            // Loads the hierarchy before _currentLevelId is set. The first LoadPage call reads
            // both to find the starting page.
            GetLevelHierarchy();

            _currentLevelId = GetLastUnlockedLevelId();
        }

        private void OnEnable()
        {
            // Clears the flag before starting a poll, so a poll that ended without clearing it
            // cannot block this one.
            _pollingForRegionDownloads = false;

            const bool inMainThread = false;
            CoroutineHelper.StartCoroutine(LoadRegionAfterDownloading(), null, inMainThread);
        }

        /// <summary>
        /// Built from the level data on first access and replaced in OnGameContextUpdated when more
        /// levels arrive.
        /// </summary>
        public int[] LevelIds { get { if (_levelIds == null) _levelIds = PuzzleLevelDataDictionary.Instance.AllLevelIds().ToArray(); return _levelIds; } }

        public bool MapIsActive 
        { 
            get { return _isActive; }
            set 
            {
                _isActive = value;
                // Turning the map off drops every deferred scroll, unlock and dialog, so none of
                // them fires later while the map is hidden.
                if (!_isActive)
                {
                    _vignetteToUnlockLevelId = 0;
                    _dialogToOpenLevelId = 0;
                    _pendingLevelId = 0;
                }

                // Each assignment of true starts the world map music again, even if the map was
                // already active.
                if (_isActive)
                {
                    AudioController.Instance.PlayBGMusic("bg_worldmap.wav", false);
                }
            }        
        }

        private void OnDestroy()
        {
            // Unsubscribes from both events so neither keeps calling this object once it is
            // destroyed.
            RemoveListeners();
        }

        #endregion

        #region Cells

        /// <summary>
        /// Cells added around the regions: the tail alone on the first page, the tail and head on
        /// later pages.
        /// </summary>
        private int RegionCountPadding { get { return IsFirstPage(_currentPageId) ? 1 : 2; } }

        private bool IsLastTableCell(TableViewBase tableView, int index)
        {
            // Asks the data source for the count instead of reading fields, so it agrees with what
            // the table was given.
            int cellCount = tableView.DataSource.GetNumberOfCellsForTableView(tableView);
            return index == cellCount - 1;
        }

        private int GetTableCellRegionId(TableViewBase tableView, int index)
        {
            int cellCount = tableView.DataSource.GetNumberOfCellsForTableView(tableView);
            // Region cells are in reverse page order. On a middle page with 3 regions (5 cells),
            // index 1 gives 5-1-2 = 2, the last region, and index 3 gives 0, the first region. On
            // the first page (4 cells, padding 1), index 1 gives 4-1-1 = 2 as well.
            int inverseIndex = cellCount - index;
            int regionId = GetRegionId(inverseIndex - RegionCountPadding);

            return regionId;
        }

        private IEnumerator RefreshTableLayout()
        {
            // Waits one frame before reloading, so the reload happens outside the prefab load
            // callback that asked for it.
            yield return null;
            _tableView.ReloadData();
        }
        
        #endregion

        #region Callbacks
        
        private void OnDeviceOrientationChanged()
        {
            _tableView.gameObject.transform.localPosition = DeviceUtils.IsGamePortraitOrientation() ? tablePositionPortrait : tablePositionLandscape;
        }

        #endregion

        #region Listeners

        private void AddListeners()
        {
            // Level data updates can add levels, which rebuilds the hierarchy and clears the
            // table.
            GameContextController.OnGameContextUpdated += this.OnGameContextUpdated;

            if (Singleton<DeviceOrientationEventManager>.Instance != null)
            {
                Singleton<DeviceOrientationEventManager>.Instance.DeviceOrientationChanged += this.OnDeviceOrientationChanged;
            }
            else
            {
                // Without the orientation manager the table keeps the position set in Start.
                Debug.LogWarning("Singleton Instance is NULL. Check if the [Singletons] folder sneaked in into the main scene of the editor, and delete it.");
            }
        }

        private void RemoveListeners()
        {
            GameContextController.OnGameContextUpdated -= this.OnGameContextUpdated;

            if (Singleton<DeviceOrientationEventManager>.Instance != null)
            {
                Singleton<DeviceOrientationEventManager>.Instance.DeviceOrientationChanged -= this.OnDeviceOrientationChanged;
            }
        }

        private void OnGameContextUpdated(Dictionary<string,object> updatedKeys)
        {
            // Reacts only to updates that touch level data, and only when the level count grows or
            // no ids were loaded yet.
            if (updatedKeys.ContainsKey ("LevelDatas"))
            {
                List<int> levelsIds = PuzzleLevelDataDictionary.Instance.AllLevelIds();
                if (_levelIds == null || levelsIds.Count > _levelIds.Length)
                {
                    _levelIds = levelsIds.ToArray();
                    // Rebuilds the hierarchy from the new data and clears the table so no cell
                    // from the old layout stays on screen.
                    GetLevelHierarchy();

                    _tableView.ClearTable();
                }
            }
        }

        #endregion

        #region Load Regions

        public void LoadLevel(int levelId, bool openDialog = false)
        {
            // An unknown or non-positive id falls back to the current level, so the map always
            // targets some level.
            if (!IsValidLevelId(levelId))
            {
                levelId = _currentLevelId;
            }

            if (openDialog)
            {
                _dialogToOpenLevelId = levelId;
            }

            // If the current level's vignette on this page is still locked, it is marked for
            // unlocking; TransitionToLevel later scrolls to it and plays the unlock.
            if (_pageVignetteControllers.ContainsKey(_currentLevelId) && !_pageVignetteControllers[_currentLevelId].Unlocked)
            {
                _vignetteToUnlockLevelId = _currentLevelId;
            }

            int pageId = GetLevelPageId(levelId);
            // Another page is loaded without a loading screen, and the level is kept pending so it
            // can be handled when its node appears; on the same page the map just scrolls.
            if (_currentPageId != pageId)
            {
                _pendingLevelId = levelId;
                LoadPage(pageId, false);
            }
            else
            {
                ScrollToLevelNode(levelId);
            }
        }

        public void OpenLevel(int levelId, bool openDialog = false)
        {
            // The dialog id is only recorded when the level actually changes; opening the current
            // level again does not queue a dialog.
            if (_currentLevelId != levelId)
            {
                _currentLevelId = levelId;

                if (openDialog)
                {
                    _dialogToOpenLevelId = levelId;
                }
            }

            TransitionToLevel();
        }

        #endregion

        #region Vignette

        private void TransitionToLevel()
        {
            // A pending unlock takes priority: it scrolls to the vignette with animation, unlocks
            // it, and the unlock callback opens the dialog. Otherwise the map jumps to the pending
            // level (the current one if none is pending) and opens any queued dialog.
            if (IsValidLevelId(_vignetteToUnlockLevelId))
            {
                CoroutineHelper.StartCoroutine(ScrollToAndUnlockVignette(_vignetteToUnlockLevelId, true));
            }
            else
            {
                ScrollToLevelNode(_pendingLevelId);
                PresentLevelStartDialog();
            }
        }

        private void UnlockLevelVignette()
        {
            // The controller exists only if its region has been set up on the loaded page. The id
            // is cleared in either case, so an unlock is tried once.
            if (_pageVignetteControllers.ContainsKey(_vignetteToUnlockLevelId))
            {
                _pageVignetteControllers[_vignetteToUnlockLevelId].Unlock(UnlockLevelVignetteCallback);
            }

            _vignetteToUnlockLevelId = 0;
        }

        private void UnlockLevelVignetteCallback()
        {
            PresentLevelStartDialog();
        }

        private void PresentLevelStartDialog()
        {
            // Consumes the queued id, so a dialog is shown at most once per request even though
            // several callers check it.
            if (IsValidLevelId(_dialogToOpenLevelId))
            {
                PresentLevelStartDialog(_dialogToOpenLevelId);
                _dialogToOpenLevelId = 0;
            }
        }

        private void PresentLevelStartDialog(int levelId)
        {
            ILevelProgressMessage progressMessage = PuzzleLevelProgressDictionary.Instance.LevelProgressForLevel(levelId);
            // A level with no recorded progress opens the dialog with null progress.
            LevelProgressMessage levelProgress = (progressMessage != null) ? progressMessage.LevelProgress : null;

            LevelStartViewController vc = new LevelStartViewController();
            vc.regionId = GetLevelRegionId(levelId);
            vc.levelDataMessage = AppLevelDataDictionary.Instance [levelId];
            vc.levelProgress = levelProgress;

            LevelStartViewController.Present(vc, ViewPresentation.Background);
        }

        #endregion

        #region Page Hierarchy

        private void GetLevelHierarchy()
        {
            PuzzleLevelDataDictionary levelDataDictionary = PuzzleLevelDataDictionary.Instance;
            // Both lists come from the level data in one call; everything else in this class is
            // derived from them.
            levelDataDictionary.LevelHierarchy(out _pageRegionIds, out _regionLevelIds);

            _pageIds = _pageRegionIds.Keys.ToArray();
            // Sorting makes the page order, and so next/previous and first/last, follow the
            // numeric page ids and not the dictionary's order.
            Array.Sort(_pageIds);

            // Refreshes the region count of the loaded page, because the new hierarchy may give it
            // more or fewer regions. While no page is loaded (-1), it is skipped.
            if (_currentPageId >= 0)
            {
                _currentPageRegionCount = _pageRegionIds[_currentPageId].Count;
            }

            // Reverse lookups are dropped, so the next query rebuilds them from the new lists.
            _regionPageIds = null;
            _levelRegionIds = null;
        }

        private bool IsValidLevelId(int levelId)
        {
            // Rejects 0 and negative ids, which is why 0 is used as "nothing pending".
            return levelId > 0 && Array.IndexOf(LevelIds, levelId) != -1;
        }

        /// <summary>
        /// The first level of the page's first region, used when moving forward to a page. It
        /// returns 0 if the page or that region has no entries.
        /// </summary>
        private int GetFirstLevelId(int pageId)
        {
            List<int> regionIds = _pageRegionIds.GetValueOrDefault(pageId);
            if (regionIds != null && regionIds.Count > 0)
            {
                int regionId = regionIds [0];
                List<int> levelIds = _regionLevelIds.GetValueOrDefault(regionId);
                if (levelIds != null && levelIds.Count > 0)
                {
                    return levelIds [0];
                }
            }
            return 0;
        }

        /// <summary>
        /// The last level of the page's last region, used when moving back to a page. It returns 0
        /// if either list is missing or empty.
        /// </summary>
        private int GetLastLevelId(int pageId)
        {
            List<int> regionIds = _pageRegionIds.GetValueOrDefault(pageId);
            if (regionIds != null && regionIds.Count > 0)
            {
                int regionId = regionIds [regionIds.Count - 1];
                List<int> levelIds = _regionLevelIds.GetValueOrDefault(regionId);
                if (levelIds != null && levelIds.Count > 0)
                {
                    return levelIds [levelIds.Count - 1];
                }
            }
            return 0;
        }

        private int GetLastUnlockedLevelId()
        {
            // Takes the first entry of the furthest reached levels. With none, it uses the first
            // level id, which throws if no levels exist.
            List<int> unlockedLevelIds = PuzzleLevelDataDictionary.Instance.FurthestLevels(PuzzleLevelProgressDictionary.Instance);
            if (unlockedLevelIds.Count > 0)
            {
                return unlockedLevelIds [0];
            }

            return LevelIds[0];
        }

        #endregion

        #region Regions 

        private bool IsValidRegionId(int regionId)
        {
            return regionId > 0;
        }

        private int GetRegionId(int pageId, int regionIndex)
        {
            List<int> regionIds = _pageRegionIds.GetValueOrDefault(pageId);
            // An index past the end of the list returns 0, which IsValidRegionId treats as no
            // region.
            if (regionIds != null && regionIds.Count > 0 && regionIndex < regionIds.Count)
            {
                return regionIds [regionIndex];
            }

            return 0;
        }

        private int GetRegionId(int regionIndex)
        {
            return GetRegionId(_currentPageId, regionIndex);
        }

        private string GetRegionName(int regionId)
        {
            return SORTING_LAYER_NAME + regionId.ToString("00");
        }
        
        /// <summary>
        /// Builds the region-to-page map on first use. If a region were listed on two pages,
        /// whichever page was enumerated last would win.
        /// </summary>
        private int GetRegionPageId(int regionId)
        {
            if (_regionPageIds == null)
            {
                _regionPageIds = new Dictionary<int, int>();

                var enumerator = _pageRegionIds.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    var pair = enumerator.Current;
                    List<int> pageRegions = pair.Value;
                    for (int i = 0; i < pageRegions.Count; i++)
                    {
                        _regionPageIds[pageRegions[i]] = enumerator.Current.Key;
                    }
                }
            }

            if (_regionPageIds.ContainsKey(regionId))
            {
                return _regionPageIds[regionId];
            }

            return 0;
        }
        
        #endregion

        #region Levels

        private int GetLevelRegionId(int levelId) 
        {
            // Builds the level-to-region map on first use; a level listed in two regions maps to
            // the one written last.
            if (_levelRegionIds == null)
            {
                _levelRegionIds = new Dictionary<int, int>();

                var enumerator = _regionLevelIds.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    var pair = enumerator.Current;
                    List<int> levelRegions = pair.Value;
                    for (int i = 0; i < levelRegions.Count; i++)
                    {
                        _levelRegionIds[levelRegions[i]] = enumerator.Current.Key;
                    }
                }
            }
            
            if (_levelRegionIds.ContainsKey(levelId))
            {
                return _levelRegionIds[levelId];
            }
            
            return 0;
        }

        /// <summary>
        /// Returns 0 for a level with no region, and 0 also comes back for a region not found on
        /// any page.
        /// </summary>
        public int GetLevelPageId(int levelId)
        {
            int regionId = GetLevelRegionId(levelId);
            if (IsValidRegionId(regionId))
            {
                return GetRegionPageId(regionId);
            }

            return 0;
        }

        /// <summary>
        /// Returns -1 when the level is not in its region's list, as with an unknown level mapped
        /// to region 0.
        /// </summary>
        private int GetLevelIndexWithinRegion(int levelId)
        {
            int regionId = GetLevelRegionId(levelId);
            List<int> levelIds = _regionLevelIds.GetValueOrDefault(regionId);
            if (levelIds != null)
            {
                return levelIds.IndexOf(levelId);
            }

            return -1;
        }

        /// <summary>
        /// Returns -1 when the region is in no page list. GetRegionSortingOrder uses this index.
        /// </summary>
        private int GetRegionIndexWithinPage(int regionId)
        {
            int pageId = GetRegionPageId(regionId);
            List<int> regionIds = _pageRegionIds.GetValueOrDefault(pageId);
            if (regionIds != null)
            {
                return regionIds.IndexOf(regionId);
            }

            return -1;
        }

        #endregion
        
        #region Pages

        private int GetPageIndex(int pageId)
        {
            return Array.IndexOf(_pageIds, pageId);
        }

        private bool IsValidPageId(int pageId)
        {
            return Array.IndexOf(_pageIds, pageId) != -1;
        }

        /// <summary>
        /// Index 0 of the sorted ids is the first page; an unknown id gives -1 and is neither first
        /// nor last.
        /// </summary>
        private bool IsFirstPage(int pageId)
        {
            return Array.IndexOf(_pageIds, pageId) == 0;
        }

        private bool IsLastPage(int pageId)
        {
            return Array.IndexOf(_pageIds, pageId) == _pageIds.Length - 1;
        }

        /// <summary>
        /// Returns 0 past the last page or for an unknown page.
        /// </summary>
        private int GetNextPageId(int pageId)
        {
            if (IsValidPageId(pageId) && !IsLastPage(pageId))
            {
                return _pageIds[GetPageIndex(pageId) + 1];
            }
            
            return 0;
        }

        /// <summary>
        /// Returns 0 before the first page or for an unknown page.
        /// </summary>
        private int GetPreviousPageId(int pageId)
        {
            if (IsValidPageId(pageId) && !IsFirstPage(pageId))
            {
                return _pageIds[GetPageIndex(pageId) - 1];
            }
            
            return 0;
        }

        #endregion

        #region Regions

        public void OnPageNodeTapped(int pageId)
        {
            // Page nodes always load with the full-screen loading view.
            LoadPage(pageId, true);
        }

        #endregion

        #region Levels

        public void OnLevelNodeTapped(int levelId)
        {
            // Drops any queued dialog so the tapped level's dialog is the only one shown, and
            // makes the tapped level current.
            _dialogToOpenLevelId = 0;
            _currentLevelId = levelId;
            PresentLevelStartDialog(levelId);
        }

        #endregion

        #region Test For All Regions

        /// <summary>
        /// Coroutine handed to the loading screen: it ends when every cell has loaded, or after
        /// about 2 seconds.
        /// </summary>
        public IEnumerator LoadingCompleted() 
        {
            //wait until all regions are loaded
            while (_regionsPendingLoading > 0)
            {
                // The time is charged before each frame wait and checked after it. With the
                // counter still at int.MaxValue, or with reused cells that never decrement it,
                // only the timer ends the wait.
                _regionsWaitingTime -= Time.deltaTime;
                yield return _waitForEndOfFrameEnumerator;

                if (_regionsWaitingTime <= 0)
                {
                    break;
                }
            }

            // Resets the counter and timer so the next page load starts from the same waiting
            // state.
            _regionsPendingLoading = Int32.MaxValue;
            _regionsWaitingTime = HIDE_LOADING_SCREEN_FALLBACK_TIME_HIGH_END;

            // Once loading finishes, the map jumps to the pending level, shows any queued dialog,
            // then clears the pending id.
            if (IsValidLevelId(_pendingLevelId))
            {
                ScrollToLevelNode(_pendingLevelId);
                PresentLevelStartDialog();
                _pendingLevelId = 0;
            }
        }

        #endregion

        #region Content Loading
        
        private void LoadPageData(int pageId)
        {
            // Detaches the current-node particles from their node and hides them before the old
            // page's cells go away.
            if (_currentNodeParticlesObject != null)
            {
                _currentNodeParticlesObject.transform.parent = null;
                _currentNodeParticlesObject.SetActive(false);
            }

            _pageVignetteControllers.Clear();
            _pageVignettePositions.Clear();
            _levelNodePositions.Clear();

            // The first assignment hooks this controller into the table; after that, the table is
            // only cleared so the new page is built from scratch.
            if (_tableView.DataSource != (ITableViewDataSource)this)
            {
                _tableView.DataSource = (ITableViewDataSource)this;
            }
            else
            {
                _tableView.ClearTable();
            }

            // One pending load for each cell of the new page. This needs _currentPageRegionCount
            // and _currentPageId set first, which LoadPage does.
            _regionsPendingLoading = _tableView.DataSource.GetNumberOfCellsForTableView(_tableView);
        }

        private bool LoadPage(int pageId, bool showLoadingView)
        {
            // Asking for the loaded page again loads nothing. The counter is set to 0 so a waiting
            // LoadingCompleted finishes at once.
            if (IsValidPageId(_currentPageId) && pageId == _currentPageId)
            {
                _regionsPendingLoading = 0;
                return false;
            }
            else 
            {
                if (IsValidPageId(pageId) && IsValidPageId(_currentPageId))
                {
                    // Going forward with no usable pending level lands on the new page's first
                    // level; going back lands on its last level. A pending level already on the
                    // target page is kept.
                    bool gotoNextPage = GetPageIndex(pageId) > GetPageIndex(_currentPageId);
                    if (!IsValidLevelId(_pendingLevelId) || GetLevelPageId(_pendingLevelId) != pageId)
                    {
                        _pendingLevelId = gotoNextPage ? GetFirstLevelId(pageId) : GetLastLevelId(pageId);
                    }
                    _currentPageId = pageId;
                }
                else if (!IsValidPageId(_currentPageId))
                {
                    _pendingLevelId = _currentLevelId;
                    _currentPageId = GetLevelPageId(_currentLevelId);
                }
                else if (!IsValidPageId(pageId))
                {
                    return false;
                }

                // A page id absent from the hierarchy aborts before any table work.
                if (!_pageRegionIds.ContainsKey(_currentPageId))
                {
                    return false;
                }

                // Must be set before LoadPageData, because the cell count is built from it.
                _currentPageRegionCount = _pageRegionIds[_currentPageId].Count;

                //show loading screen
                if (showLoadingView)
                {
                    // The loading screen runs LoadPageData through its action and waits on
                    // LoadingCompleted, which scrolls to the pending level at the end.
                    LoadingFullScreenViewController vc = new LoadingFullScreenViewController(LoadingCompleted(), 
                    ()=>{
                        LoadPageData(_currentPageId);
                    }, null, "dialog_loading_screen_image_0.png");
                    LoadingFullScreenViewController.Present(vc);
                }
                else
                {
                    LoadPageData(_currentPageId);
                }

                return true;
            }
        }

        private IEnumerator LoadRegionAfterDownloading()
        {
            if (_pollingForRegionDownloads){
                yield break;
            }
            _pollingForRegionDownloads = true;

            // Waits 4 seconds before the first check, so a download just started has time to
            // progress.
            yield return _downloadEnumerator;
            while (_regionsToDownload.Count > 0)
            {
                bool regionFinishedDownloading = false;
                // Walks backwards so RemoveAt does not shift entries still to be checked.
                for (int i = _regionsToDownload.Count - 1; i >= 0; i--)
                {
                    string regionPackageName = _regionsToDownload[i];
                    if (PackageManager.Instance.IsDownloaded(regionPackageName))
                    {
                        _regionsToDownload.RemoveAt(i);
                        regionFinishedDownloading = true;
                    }
                }

                // After a finish the table reloads at once with no wait, so the finished regions
                // are asked for again and now load their real prefab. Otherwise downloading is
                // kicked again and the loop waits 4 seconds.
                if (regionFinishedDownloading)
                {
                    _tableView.ReloadData();
                }
                else
                {
                    PackageManager.Instance.StartDownloading();
                    yield return _downloadEnumerator;
                }
            }
            _pollingForRegionDownloads = false;
        }

        #endregion

        #region World Map Region

        private void SetupWorldMapRegion(GameObject mapRegion, int regionId)
        {
            // All renderers in this region are offset into its sorting band, and the band depends
            // on the region's place in the page.
            int regionSortingOrder = GetRegionSortingOrder(regionId);
            int lastUnlockedLevelId = GetLastUnlockedLevelId();

            List<Transform> nodes = new List<Transform>();

            for (int i = 0; i < mapRegion.transform.childCount; i++)
            {
                Transform child = mapRegion.transform.GetChild(i);
                // Direct children only: level nodes are gathered for sorting, vignettes are set up
                // or locked, and everything else is only moved into the region's sorting band.
                if (child.gameObject.tag == LEVEL_NODE_TAG)
                {
                    nodes.Add(child);
                }
                else if (child.gameObject.tag == LEVEL_VIGNETTE_TAG)
                {
                    WorldMapVignetteController vignetteController = child.gameObject.GetComponent<WorldMapVignetteController>();
                    Dictionary<int, WorldMapVignetteMessage> vignettes = WorldMapVignettes.Instance.Vignettes;
                    if (vignetteController != null)
                    {
                        // True when the vignette's level id is valid and below the last unlocked
                        // level.
                        bool previousLevelNotUnlocked = IsValidLevelId(vignetteController.levelId) && vignetteController.levelId < lastUnlockedLevelId;

                        // Only vignettes with an entry in WorldMapVignettes are registered for
                        // scrolling and unlocking. Others are shown locked and keep their sorting
                        // order.
                        if (vignettes.ContainsKey(vignetteController.levelId))
                        {
                            _pageVignetteControllers [vignetteController.levelId] = vignetteController;
                            vignetteController.Setup(vignettes[vignetteController.levelId], regionSortingOrder, previousLevelNotUnlocked);
                            // The vignette scroll target is its y plus the speech bubbles' extra
                            // height.
                            _pageVignettePositions [vignetteController.levelId] = child.transform.localPosition.y + vignetteController.SpeechBubblesMaxYOffset;

                            child.gameObject.OffsetRenderersSortingOrderInRange(regionSortingOrder);
                        }
                        else 
                        {
                            vignetteController.SetupLocked();
                        }
                    }
                }
                else
                {
                    child.gameObject.OffsetRenderersSortingOrderInRange(regionSortingOrder);
                }
            }

            // Nodes are ordered from lowest to highest world y, so the region's first level takes
            // the lowest node.
            nodes.Sort(CompareByPosition);

            LoadRegionLevelNodes(nodes, regionId);

            //check if nodes are covering the whole region height 
            //if not, present clouds
            if (nodes.Count > _regionLevelIds [regionId].Count) {

                float regionHeight = GetRegionHeight(regionId);
                float maxY = regionHeight / 2f;

                float y = maxY - nodes [_regionLevelIds [regionId].Count - 1].localPosition.y;
                float percentageCovered = y / regionHeight;

                LoadRegionClouds(mapRegion, regionId, percentageCovered);
            }
        }

        private void LoadRegionLevelNodes(List<Transform> nodeTransforms, int regionId)
        {
            for (int i = 0; i < nodeTransforms.Count; i++)
            {
                // stop populating the level nodes once we have hit the number of expected levels
                if (i >= _regionLevelIds [regionId].Count)
                {
                    break;
                }

                int levelId = _regionLevelIds [regionId][i];

                // Records the node's local y so ScrollToLevelNode can find it later.
                _levelNodePositions [levelId] = nodeTransforms [i].localPosition.y;

                LoadLevelNode(nodeTransforms [i], regionId, levelId);

                // When the pending or current level's node appears, any queued dialog is shown;
                // the helper consumes the id, so later nodes do not reopen it.
                if (levelId == _pendingLevelId || levelId == _currentLevelId)
                {
                    PresentLevelStartDialog();
                }
            }
        }

        private void LoadRegionClouds(GameObject mapRegion, int regionId, float percentageCovered)
        {
            // Reuses the component if the region already has one, so reloading a region does not
            // stack clouds controllers.
            RegionCloudsController cloudsController = mapRegion.GetOrAddComponent<RegionCloudsController>();
            cloudsController.SetupClouds(LEVEL_REGION_WIDTH, GetRegionHeight(regionId), percentageCovered);
        }

        private void LoadCurrentNodeParticles(Transform nodeTransform, int regionId)
        {
            if (nodeTransform == null)
            {
                return;
            }
    
            if (_currentNodeParticlesObject == null)
            {
                string assetName = AssetRegistry.Instance.GetAssetName("WORLD_MAP_ACTIVE_NODE");
                _currentNodeParticlesObject = new GameObject("CurrentNodeParticlesObject");
                _currentNodeParticlesObject.transform.SetParent(nodeTransform, false);

                PrefabLoader.InstantiateOnObject(_currentNodeParticlesObject, assetName, delegate(GameObject loadedObject)
                {
                    if (loadedObject != null)
                    {
                        loadedObject.transform.localScale = new Vector3(100f, 100f, 100f);

                        loadedObject.SetLayerRecursively("WorldMap");
                        loadedObject.SetSortingLayerInChildren(SORTING_LAYER_NAME);

                        _currentNodeParticlesObject.SetRenderersSortingOrderInRange(GetRegionSortingOrder(regionId) + MAX_OBJECTS_PER_REGION - 10, int.MinValue, int.MaxValue);
                    }
                });
            }
            else
            {
                _currentNodeParticlesObject.transform.SetParent(nodeTransform, false);
                _currentNodeParticlesObject.SetRenderersSortingOrderInRange(GetRegionSortingOrder(regionId) + MAX_OBJECTS_PER_REGION - 10, int.MinValue, int.MaxValue);
            }
        }

        private void LoadLevelNode(Transform nodeTransform, int levelRegionId, int levelId)
        {
            // The node object may be a reused transform, so its old contents are removed before a
            // fresh controller is presented on it.
            nodeTransform.gameObject.DestroyAllChildren();

            LevelNodeController nodeController = new LevelNodeController(levelId, nodeTransform.gameObject, this);
            LevelNodeController.Present(nodeController);

            // Tags the node with its level and region ids and links it to the controller just
            // presented.
            WorldMapNode node = nodeTransform.gameObject.GetOrAddComponent<WorldMapNode>();
            node.levelId = levelId;
            node.regionId = levelRegionId;
            node.nodeController = nodeController;
        }

        private void LoadPageNode(GameObject pageNode, string prefabName, int pageId)
        {
            pageNode.DestroyAllChildren();

            if (pageId > 0)
            {
                PrefabLoader.InstantiateOnObject(pageNode, prefabName, delegate(GameObject loadedObject)
                {
                    if (loadedObject != null)
                    {
                        PageNodeView pageNodeView = loadedObject.GetComponentInChildren<PageNodeView>();
                        if (pageNodeView != null)
                        {
                            pageNodeView.pageId = pageId;
                            pageNodeView.controller = this;
                        }
                    }
                });
            }
        }

        private float GetRegionHeight(int regionId)
        {
            // Measured height when this region's prefab has loaded before, otherwise 3840.
            if (_regionHeights.ContainsKey(regionId))
            {
                return _regionHeights[regionId];
            }
            
            return LEVEL_REGION_HEIGHT;
        }

        private float GetRegionScrollY(int regionId)
        {
            // Scroll offset of the region's top edge: the tail height plus the heights of every
            // region shown above it, which are the later entries of the page list. On a page with
            // three 3840-high regions, the first region starts at 3400 + 3840 * 2 = 11080.
            float regionY = PAGE_TAIL_HEIGHT;
          
            List<int> regionIds = _pageRegionIds [_currentPageId];
            int regionIndex = regionIds.IndexOf (regionId);

            for (int i = regionIds.Count - 1; i > regionIndex; i--)
            {
                regionY += GetRegionHeight (regionIds [i]);
            }
            
            return regionY;
        }

        #endregion

        #region Node Scrolling
        
        /// <summary>
        /// Jumps by default; only callers that pass animate = true get the eased scroll.
        /// </summary>
        private void ScrollToLevelNode(int levelId, bool animate = false)
        {
            if (!IsValidLevelId(levelId))
            {
                levelId = _currentLevelId;
            }
            
            float nodeY;
            // If the node has not been recorded yet, nodeY stays 0 and the scroll aims at the
            // region's middle.
            _levelNodePositions.TryGetValue(levelId, out nodeY);
            
            int regionId = GetLevelRegionId(levelId);
            
            CoroutineHelper.StartCoroutine(ScrollToPositionInRegion(nodeY, regionId, animate));
        }
        
        public IEnumerator ScrollToAndUnlockVignette(int levelId, bool animate = false) 
        {
            // Waits until the scroll coroutine finishes, then lets the view settle for half a
            // second before the unlock plays.
            yield return CoroutineHelper.StartCoroutine(ScrollToLevelVignette(levelId, animate));
            yield return new WaitForSeconds(0.5f);
            UnlockLevelVignette();
        }

        public IEnumerator ScrollToLevelVignette(int levelId, bool animate = false)
        {
            // With no vignette position recorded for the level, it falls back to scrolling to the
            // level's node.
            if (!_pageVignettePositions.ContainsKey(levelId))
            {
                ScrollToLevelNode(levelId, animate);
                yield return null;
                yield break;
            }
            
            float positionY = _pageVignettePositions[levelId];
            int regionId = GetLevelRegionId(levelId);
            
            yield return CoroutineHelper.StartCoroutine (ScrollToPositionInRegion(positionY, regionId, animate));
        }
        
        private IEnumerator ScrollToPositionInRegion(float positionY, int regionId, bool animate = false)
        {
            float regionY = GetRegionScrollY(regionId);
            float regionHeight = GetRegionHeight(regionId);
            const float centerCompensation = 2890f;
            
            // regionY + height/2 is the region's center in scroll space, and subtracting the local
            // y moves up for positive values. Then the fixed offset is removed: with regionY 3400,
            // height 3840 and y 0, the result is 3400 + 1920 - 2890 = 2430.
            float scrollY = regionY + regionHeight / 2f - positionY;
            scrollY -= centerCompensation;
            
            if (animate)
            {
                yield return CoroutineHelper.StartCoroutine (ScrollTableViewToY(scrollY));
            }
            else
            {
                // Without animation the offset is set directly and not clamped here.
                _tableView.ScrollY = scrollY;
            }
        }
        
        private IEnumerator ScrollTableViewToY(float scrollY)
        {
            // The target is clamped to the scrollable range first, so the loop never chases a
            // position the table cannot reach.
            scrollY = Mathf.Clamp(scrollY, 0, _tableView.ScrollableHeight);
            
            float deltaY = _tableView.ScrollY - scrollY;
            const float EPSILON = 0.1f;
            
            // A distance under 20 returns without moving, so small differences are left as they
            // are.
            if (Math.Abs(deltaY) < SCROLL_SPEED_MAX)
            {
                yield break;
            }
            else
            {
                // Moves 20 per frame while more than 100 away, then a tenth of the remaining gap
                // each frame. From 500 above the target, it takes 20 frames to reach 100, then 90,
                // 81 and so on until the gap is under 0.1.
                while (Math.Abs(deltaY) > EPSILON)
                {
                    if (deltaY > SCROLL_SLOW_DOWN)
                    {
                        deltaY = SCROLL_SPEED_MAX;
                    }
                    else if (deltaY < -SCROLL_SLOW_DOWN)
                    {
                        deltaY = -SCROLL_SPEED_MAX;
                    }
                    else 
                    {
                        deltaY /= 10f;
                    }
                    
                    // A step that would pass either end pins the table to that end and ends the
                    // loop. The final assignment then sets the clamped target.
                    if (_tableView.ScrollY - deltaY >= _tableView.ScrollableHeight)
                    {
                        _tableView.ScrollY = _tableView.ScrollableHeight;
                        deltaY = 0;
                    }
                    else if (_tableView.ScrollY - deltaY <= 0)
                    {
                        _tableView.ScrollY = 0;
                        deltaY = 0;
                    }
                    else
                    {
                        _tableView.ScrollY -= deltaY;
                        deltaY = _tableView.ScrollY - scrollY;
                    }
                    
                    yield return null;
                }
                _tableView.ScrollY = scrollY;
            }
        }
        
        #endregion


        #region Helper

        private WorldMapNode WorldMapNodeFromLevelId(int levelId)
        {
            WorldMapNode[] worldMapNodes = _tableView.GetComponentsInChildren<WorldMapNode>();
            foreach (WorldMapNode worldMapNode in worldMapNodes)
            {
                if (worldMapNode.levelId == levelId)
                {
                    return worldMapNode;
                }
            }
            return null;
        }

        /// <summary>
        /// Earlier regions of a page get higher bands: with 3 regions, index 0 starts at 300 and
        /// index 2 at 100. Region 0 or below always uses 0.
        /// </summary>
        private int GetRegionSortingOrder(int regionId)
        {
            return regionId <= 0 ? 0 : MAX_OBJECTS_PER_REGION * (_currentPageRegionCount - GetRegionIndexWithinPage(regionId));
        }

        private int CompareByPosition(Transform a, Transform b)
        {
            // Ascending order by world y for the node sort in SetupWorldMapRegion.
            if (a.position.y > b.position.y) 
            {
                return 1;
            } 
            else if (a.position.y < b.position.y) 
            {
                return -1;
            }
            else 
            {
                return 0;
            }
        }

        #endregion

        #region Push Notification

        public void CheckForPushNotificationPermissions()
        {
            // With no energy left the player may be asked for notification permission; otherwise
            // the current level is checked instead.
            int energy = EnergyManager.Instance.Energy();
            if (energy == 0)
            {
                CheckEnergyForPushNotificationPermissions(energy);
            }
            else 
            {
                CheckLevelForPushNotificationPermissions(_currentLevelId);
            }
        }

        private void CheckLevelForPushNotificationPermissions(int level)
        {
        }

        private void CheckEnergyForPushNotificationPermissions(int energy)
        {
            if (energy == 0)
            {
                // The prompt shows at most once per install: the stored flag is set right after
                // the first prompt.
                if (!PlayerPrefsX.GetBool("ShowedPromptDueToNoEnergy"))
                {
                    PushNotificationManager.Instance.PromptForNotificationPermissions();
                    PlayerPrefsX.SetBool("ShowedPromptDueToNoEnergy", true);
                }
            }
        }

        #endregion
    }
}

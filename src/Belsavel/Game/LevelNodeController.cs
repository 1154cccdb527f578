/*
 * Drives one numbered level node on the world map. The constructor stores the level id, the host
 * object and the regions controller. Present asks PrefabLoader to load the node prefab onto the
 * host and, once it arrives, configures a LevelNodeView with this controller; the view then reads
 * Stars and IsUnlocked from the progress dictionaries. Refresh reconfigures that view after
 * progress changes. Taps come back from the view through OnNodeTapped, which forwards them to the
 * regions controller only for unlocked levels.
 */
using System.Collections.Generic;
using UnityEngine;
using Belsavel.Core;
using Belsavel.Puzzle;
using Belsavel.UI;

namespace Belsavel.Game
{
    // A level node on the world map: shows the level number, its stars or its lock, and opens the level start dialog when tapped
    public class LevelNodeController
    {
        public const string LEVEL_NODE_PREFAB_NAME = "WorldMapLevelNode";

        private GameObject _node;
        private WorldMapRegionsController _regionsController;
        private LevelNodeView _view;

        public LevelNodeController(int levelId, GameObject node, WorldMapRegionsController regionsController)
        {
            LevelId = levelId;
            _node = node;
            _regionsController = regionsController;
        }

        public int LevelId { get; private set; }

        public int Stars
        {
            get { return PuzzleLevelProgressDictionary.Instance.StarsForLevel(LevelId); }
        }

        public bool IsUnlocked
        {
            get
            {
                // A level with recorded progress counts as unlocked without consulting the
                // furthest-level list.
                if (PuzzleLevelProgressDictionary.Instance.HasProgress(LevelId))
                {
                    return true;
                }

                List<int> furthestLevelIds = PuzzleLevelDataDictionary.Instance.FurthestLevels(PuzzleLevelProgressDictionary.Instance);
                // With an empty furthest-level list, only the first entry of the regions
                // controller's LevelIds is unlocked; e.g. LevelIds {5, 6, 7} unlocks level 5
                // alone, and a missing controller or empty array unlocks nothing.
                if (furthestLevelIds.Count == 0)
                {
                    return _regionsController != null && _regionsController.LevelIds.Length > 0 && _regionsController.LevelIds[0] == LevelId;
                }
                return furthestLevelIds.Contains(LevelId);
            }
        }

        public static void Present(LevelNodeController controller)
        {
            controller.ShowView();
        }

        private void ShowView()
        {
            if (_node == null)
            {
                return;
            }

            // The load callback may run after the host is gone, hence the second null check on
            // _node inside it.
            PrefabLoader.InstantiateOnObject(_node, LEVEL_NODE_PREFAB_NAME, delegate(GameObject loadedObject)
            {
                if (loadedObject == null || _node == null)
                {
                    return;
                }

                // GetOrAddComponent gives the view a LevelNodeView even when the prefab lacks one.
                _view = loadedObject.GetOrAddComponent<LevelNodeView>();
                _view.Configure(this);
            });
        }

        public void Refresh()
        {
            // Until the prefab load finishes, _view is null and Refresh does nothing.
            if (_view != null)
            {
                _view.Configure(this);
            }
        }

        public void OnNodeTapped()
        {
            // Taps on locked nodes are dropped here, so the regions controller only hears about
            // playable levels.
            if (_regionsController != null && IsUnlocked)
            {
                _regionsController.OnLevelNodeTapped(LevelId);
            }
        }
    }
}

/*
 * Keeps a lookup of prefab preload information keyed by string, rebuilt from the game context. It
 * listens to GameContextController updates from Awake until OnDestroy. When an update contains
 * this model's propertyName, the whole map is replaced with PrefabPreloadInfo objects built from
 * the message's data entries.
 */
using UnityEngine;
using System.Collections.Generic;
using Belsavel.Core.GameContext;

namespace Belsavel.Core.Initialization
{
    public class PrefabPreloadInfoMap : GameContextModel<PrefabPreloadMapMessage, PrefabPreloadInfoMap>
    {
        private Dictionary<string, PrefabPreloadInfo> _preloadInfos = new Dictionary<string, PrefabPreloadInfo>();

        void Awake()
        {
            GameContextController.OnGameContextUpdated += HandleOnGameContextUpdated;
        }

        protected override void OnDestroy()
        {
            GameContextController.OnGameContextUpdated -= HandleOnGameContextUpdated;
            base.OnDestroy();
        }

        void HandleOnGameContextUpdated(Dictionary<string, object> updatedKeys)
        {
            if (!updatedKeys.ContainsKey(propertyName))
            {
                return;
            }
            // Cleared before the null checks, so an update with a missing message or missing data
            // leaves the map empty.
            _preloadInfos = new Dictionary<string, PrefabPreloadInfo>();
            var preloadsMap = updatedKeys[propertyName] as PrefabPreloadMapMessage;
            if (preloadsMap == null || preloadsMap.data == null)
            {
                return;
            }
            foreach (string key in preloadsMap.data.Keys)
            {
                _preloadInfos[key] = new PrefabPreloadInfo(preloadsMap.data[key]);
            }
        }

        public PrefabPreloadInfo GetPreloadInfo(string preloadKey)
        {
            // Unknown keys give null. The key itself must not be null, because a Dictionary lookup
            // throws on a null key.
            if (!_preloadInfos.ContainsKey(preloadKey))
            {
                return null;
            }
            return _preloadInfos[preloadKey];
        }
    }
}

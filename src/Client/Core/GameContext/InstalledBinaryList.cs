/*
 * Keeps the installed binary list from the game context. Whenever an update contains the
 * InstalledBinaryList key, it replays the list as events: one InstallBinaryEvent per id, then one
 * LevelUpBinaryEvent per id-to-level entry. It subscribes to the controller's update event in
 * Awake and unsubscribes on destroy.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Belsavel.Quests
{
    using Belsavel.Core;
    using Belsavel.Core.GameContext;
    using Belsavel.Events;

    public class InstalledBinaryList : Belsavel.Core.GameContextModel<Belsavel.Core.GameContext.InstalledBinaryListMessage, InstalledBinaryList>
    {
        void Awake()
        {
            GameContextController.OnGameContextUpdated += HandleGameContextUpdated;
        }
        
		protected override void OnDestroy()
		{
			GameContextController.OnGameContextUpdated -= HandleGameContextUpdated;
		}

        public void HandleGameContextUpdated(Dictionary<string, object> gameContextData)
        {
            if (gameContextData.ContainsKey("InstalledBinaryList"))
            {
                // The two sections are null-checked separately, so a message with only ids or only
                // the level map still broadcasts what it has. Data itself must already be set when
                // the key arrives.
                if (Data.ids != null)
                {
                    for (int index = 0; index < Data.ids.Length; index++)
                    {
                        InstallBinaryEvent evt = new InstallBinaryEvent(Data.ids[index]);
                        EventManager.BroadcastEvent(evt);
                    }
                }
                
                if (Data.idToUserLevelMap != null && Data.idToUserLevelMap.data != null)
                {
                    var mapData = Data.idToUserLevelMap.data;

                    foreach (var kv in mapData)
                    {
                        LevelUpBinaryEvent evt = new LevelUpBinaryEvent(kv.Key, kv.Value);
                        EventManager.BroadcastEvent(evt);
                    }
                }
            }
        }
    }
}

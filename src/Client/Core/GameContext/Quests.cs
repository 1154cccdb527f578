/*
 * Holds the quest dictionary from the game context. When an update carries the Quests key, it
 * rebuilds QuestManager's quest map: PreQuestMapUpdate, then one AddQuestToMap per Quest built
 * from each QuestMessage, then PostQuestMapUpdate.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Belsavel.Quests
{
    using Belsavel.Core;
    using Belsavel.Core.GameContext;

    public class Quests : Belsavel.Core.GameContextModel<Belsavel.Core.GameContext.QuestDictionaryMessage, Quests>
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
            if (gameContextData.ContainsKey("Quests"))
            {
                var qdm = Data;
                if (qdm == null)
                {
                    // Throws before QuestManager is touched, so a missing payload triggers neither
                    // the pre-update nor the post-update call.
                    throw new InvalidOperationException("Received quests but the data was not in the expected format");
                }
                QuestManager.Instance.PreQuestMapUpdate();
                
                // Quests are added in the dictionary's value order, which need not follow quest
                // ids.
                foreach (Belsavel.Core.GameContext.QuestMessage questMessage in qdm.data.Values)
                {
                    Quest quest = new Quest(questMessage);
                    QuestManager.Instance.AddQuestToMap(quest);
                }

                QuestManager.Instance.PostQuestMapUpdate();
            }
        }
    }
}

/*
 * On each completed puzzle level, reads the level id from the event's matchables and totals the
 * stars earned across every level in that level's region. It then broadcasts the total with the
 * region id. Listening is active between OnEnable and OnDisable.
 */
using Belsavel.Core;
using Belsavel.Events;
using Belsavel.Levels;
using UnityEngine;

namespace Belsavel.Puzzle
{
    public class HaveStarsOnWorldBroadcaster : MonoBehaviour, IEventListener
    {
        void OnEnable()
        {
            EventManager.AttachListenerToEvent(CompletePuzzleLevelEvent.GetSharedEvent(), this);
        }

        void OnDisable()
        {
            EventManager.DetachListenerForEvent(CompletePuzzleLevelEvent.GetSharedEvent(), this);
        }

        public void OnEventReceived(IEvent evt)
        {
            object levelId = null;
            // If several matchables use this key, the last one wins.
            foreach (KeyValueMatchable matchable in ((IKeyValueMatchableHolder)evt).Matchables)
            {
                if (matchable.Key == "QuestCriterionMessage.name")
                {
                    levelId = matchable.Value;
                }
            }

            ILevelDataMessage level = PuzzleLevelDataDictionary.Instance[int.Parse((string)levelId)];
            if (level == null)
            {
                return;
            }

            // Example: region 2 with levels 10, 11 and 12 at 3, 2 and 0 stars broadcasts region
            // "2" with 5 stars.
            int stars = 0;
            foreach (int id in PuzzleLevelDataDictionary.Instance.AllLevelIds())
            {
                if (PuzzleLevelDataDictionary.Instance[id].LevelData.regionId == level.LevelData.regionId)
                {
                    stars += PuzzleLevelProgressDictionary.Instance.StarsForLevel(id);
                }
            }
            EventManager.BroadcastEvent(new HaveStarsOnWorldEvent(level.LevelData.regionId.ToString(), stars));
        }
    }
}

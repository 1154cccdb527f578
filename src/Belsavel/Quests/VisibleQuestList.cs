/*
 * Keeps a sorted list of active quests that are visible and not complete, rebuilt lazily. Quest
 * start and completion events and game context updates only mark it dirty, and the next read of
 * QuestList rebuilds and sorts it. Handlers are attached in Awake and detached in OnDestroy.
 */
using System.Collections.Generic;
using Belsavel.Core.GameContext;

namespace Belsavel.Quests
{
    public class VisibleQuestList : Singleton<VisibleQuestList>
    {
        private List<IQuest> _questList = new List<IQuest>();
        /// <summary>
        /// Starts dirty, so the first read builds the list.
        /// </summary>
        private bool _isDirty = true;

        void Awake()
        {
            QuestManager.OnQuestStarted += HandleQuestChange;
            QuestManager.OnQuestComplete += HandleQuestChange;
            GameContextController.OnGameContextUpdated += HandleGameContextUpdated;
        }

        protected override void OnDestroy()
        {
            QuestManager.OnQuestStarted -= HandleQuestChange;
            QuestManager.OnQuestComplete -= HandleQuestChange;
            GameContextController.OnGameContextUpdated -= HandleGameContextUpdated;
            base.OnDestroy();
        }

        public List<IQuest> QuestList
        {
            get
            {
                if (_isDirty)
                {
                    _isDirty = false;
                    _questList.Clear();
                    foreach (IQuest quest in QuestManager.Instance.ActiveQuests)
                    {
                        if (quest.IsVisible && !quest.IsComplete)
                        {
                            _questList.Add(quest);
                        }
                    }
                    SortCurrentQuestList();
                }
                // The same list instance is returned every time and is refilled in place on the
                // next rebuild.
                return _questList;
            }
        }

        /// <summary>
        /// Re-sorts without rebuilding, for changes to sort keys that don't mark the list dirty.
        /// </summary>
        public void SortCurrentQuestList()
        {
            _questList.Sort(QuestInterfaceComparer.QuestInterfaceCompare);
        }

        private void HandleQuestChange(IQuest quest)
        {
            _isDirty = true;
        }

        private void HandleGameContextUpdated(Dictionary<string, object> updatedKeys)
        {
            _isDirty = true;
        }
    }
}

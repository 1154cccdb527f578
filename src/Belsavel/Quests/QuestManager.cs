/*
 * Singleton that keeps every known quest by id and, separately, the quests now active. The quest
 * map is rebuilt in a fixed order: PreQuestMapUpdate stops and clears everything, AddQuestToMap
 * runs per quest, and PostQuestMapUpdate validates chains and starts each quest that can start.
 * Task progress arrives through QuestTaskProgressed, which asks the quest to complete if possible.
 * QuestComplete records the result, raises events and then starts whatever has become available.
 */
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Core.ChangeEvents;
using Belsavel.Core.GameContext;

namespace Belsavel.Quests
{
    public class QuestManager : Singleton<QuestManager>
    {
        public delegate void QuestDelegate(IQuest quest);
        public delegate void QuestTaskDelegate(IQuestTask questTask);

        /// <summary>
        /// Each event starts with an empty handler, so it can be raised without a null check when
        /// nothing subscribes.
        /// </summary>
        public static event QuestDelegate OnQuestStarted = delegate {};
        public static event QuestDelegate OnQuestComplete = delegate {};
        public static event QuestTaskDelegate OnQuestTaskProgress = delegate {};

        private Dictionary<int, IQuest> _questMap = new Dictionary<int, IQuest>();
        private Dictionary<int, IQuest> _activeQuests = new Dictionary<int, IQuest>();
        private QuestChainManager _questChainManager = new QuestChainManager();
        private bool _isInitialized;
        /// <summary>
        /// True between PreQuestMapUpdate and PostQuestMapUpdate; while it is set, QuestComplete
        /// starts no further quests against a half-built map.
        /// </summary>
        private bool _isUpdatingQuestMap;

        public void Initialize()
        {
            // Later calls return at once, so the collections are cleared only the first time.
            if (_isInitialized)
            {
                return;
            }

            dontDestroyOnLoad = true;
            _questMap.Clear();
            _activeQuests.Clear();
            _questChainManager.CleanUp();
            _isInitialized = true;
        }

        protected override void OnDestroy()
        {
            foreach (IQuest quest in _activeQuests.Values)
            {
                quest.Stop();
            }
            base.OnDestroy();
        }

        public void PreQuestMapUpdate()
        {
            _isUpdatingQuestMap = true;

            // Active quests are stopped before the maps are cleared, because afterwards nothing
            // here would reach them.
            foreach (IQuest quest in _activeQuests.Values)
            {
                quest.Stop();
            }

            _activeQuests.Clear();
            _questMap.Clear();
            _questChainManager.CleanUp();
        }

        public void AddQuestToMap(IQuest quest)
        {
            if (quest == null)
            {
                return;
            }

            // A repeated id replaces the earlier quest in the map.
            _questMap[quest.Id] = quest;
            _questChainManager.AddQuest(quest);
        }

        public void PostQuestMapUpdate()
        {
            _questChainManager.ValidateChains();
            _isUpdatingQuestMap = false;

            StartAvailableQuests();
        }

        public IQuest LoadQuestById(int questId)
        {
            IQuest quest;
            _questMap.TryGetValue(questId, out quest);
            return quest;
        }

        public bool IsActiveQuest(int questId)
        {
            return _activeQuests.ContainsKey(questId);
        }

        public ICollection<IQuest> ActiveQuests
        {
            // Live view of the dictionary's values: it changes as quests start and complete, and
            // enumerating it while that happens throws.
            get { return _activeQuests.Values; }
        }

        public void QuestStarted(IQuest quest)
        {
            if (_activeQuests.ContainsKey(quest.Id))
            {
                return;
            }

            _activeQuests[quest.Id] = quest;

            // A quest already marked started in saved progress becomes active without the start
            // record or OnQuestStarted firing again.
            if (!QuestProgressDictionary.Instance.IsQuestStarted(quest.Id))
            {
                QuestProgressDictionary.Instance.StartQuest(quest.Id);
                OnQuestStarted(quest);
            }
        }

        public void QuestTaskProgressed(IQuestTask questTask)
        {
            // Progress is stored first, so the change event, the listeners and the completion
            // check all see the new value.
            QuestProgressDictionary.Instance.SetProgressForQuestTask(questTask);
            ChangeEventController.Instance.AddChangeEvent(new QuestTaskChangeEventMessage(questTask.QuestId, questTask.GetProgress(), questTask.TaskIndex, (int)questTask.GetTaskType()));

            OnQuestTaskProgress(questTask);

            IQuest quest = LoadQuestById(questTask.QuestId);
            if (quest != null)
            {
                quest.CompleteIfPossible();
            }
        }

        public void QuestComplete(IQuest quest)
        {
            // The quest is removed first, so the active set no longer holds it while handlers run
            // and StartAvailableQuests can consider it again.
            _activeQuests.Remove(quest.Id);

            QuestProgressDictionary.Instance.CompleteQuest(quest.Id);
            ChangeEventController.Instance.AddChangeEvent(new QuestCompleteChangeEventMessage(quest.Id));

            quest.OnQuestCompleted();

            OnQuestComplete(quest);

            if (!_isUpdatingQuestMap)
            {
                StartAvailableQuests();
            }
        }

        private void StartAvailableQuests()
        {
            // Loops over a copy of the map's values, so changes to the map during Start calls
            // don't break the iteration.
            List<IQuest> quests = new List<IQuest>(_questMap.Values);
            foreach (IQuest quest in quests)
            {
                if (!_activeQuests.ContainsKey(quest.Id) && quest.CanStart())
                {
                    quest.Start();
                }
            }
        }
    }
}

/*
 * Wraps the shared quest-progress map from the game context, keyed by quest id. Lookups return
 * null when there is no data or no entry, and the indexer performs the same lookup. The mutators
 * go through GetProgressForStartedQuest, which creates an entry stamped with TimeUtils.Now when
 * the quest has none. So completing, expiring, recording progress or skipping a task on an unseen
 * quest starts that quest implicitly.
 */
using System.Collections.Generic;

namespace Belsavel.Core.GameContext
{
    public class QuestProgressDictionary : GameContextModel<SharedQuestProgressMapMessage, QuestProgressDictionary>
    {
        public QuestProgressMessage GetProgressForQuest(int questId)
        {
            if (Data != null)
            {
                if (Data.data.ContainsKey(questId))
                {
                    return Data.data[questId];
                }
            }

            return null;
        }

        public bool IsQuestStarted(int questId)
        {
            QuestProgressMessage qpm = GetProgressForQuest(questId);
            // An entry with a startTime of 0 or below counts as not started, even though it
            // exists.
            if (qpm != null && qpm.startTime > 0)
            {
                return true;
            }
            return false;
        }

        public void StartQuest(int questId)
        {
            // With no payload or no map, nothing is recorded, and callers of
            // GetProgressForStartedQuest then receive null.
            if (Data == null || Data.data == null)
            {
                return;
            }

            QuestProgressMessage qpm = new QuestProgressMessage();
            
            qpm.startTime = TimeUtils.Now;
            
            // Overwrites any existing entry, which discards its progress and skipped tasks.
            Data.data[questId] = qpm;
        }
        
        public void CompleteQuest(int questId)
        {
            QuestProgressMessage qpm = GetProgressForStartedQuest(questId);
            qpm.isComplete = true;
        }

        public void SetExpired(int questId)
        {
            QuestProgressMessage qpm = GetProgressForStartedQuest(questId);
            qpm.isExpired = true;
        }

        public void SetProgressForQuestTask(Belsavel.Quests.IQuestTask questTask)
        {
            int questId = questTask.QuestId;
            QuestProgressMessage qpm = GetProgressForStartedQuest(questId);            
            
            int taskIndex = questTask.TaskIndex;
            double progress = questTask.GetProgress();
            
            qpm.SetProgressForTaskIndex(taskIndex, progress);
        }

        public void SkipQuestTask(Belsavel.Quests.IQuestTask questTask)
        {
            int questId = questTask.QuestId;
            QuestProgressMessage qpm = GetProgressForStartedQuest(questId);
            
            if (qpm.skippedTaskIds == null)
            {
                qpm.skippedTaskIds = new List<int>();
            }
            
            // Stores the task index in skippedTaskIds; the same index added twice appears twice.
            qpm.skippedTaskIds.Add(questTask.TaskIndex);
        }

        private QuestProgressMessage GetProgressForStartedQuest(int questId)
        {
            QuestProgressMessage qpm = this[questId];
            if (qpm == null)
            {
                StartQuest(questId);
                qpm = this[questId];
            }
            return qpm;
        }

        public QuestProgressMessage this[int questId]
        {
            get { return GetProgressForQuest(questId); }
        }
    }
}

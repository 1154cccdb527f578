/*
 * Task with fixed answers: quest id 0, task index -1, zero progress, never complete, not
 * cross-promotion, and null data. Start and Stop do nothing, so it fits wherever an IQuestTask is
 * required.
 */
using Belsavel.Core.GameContext;

namespace Belsavel.Quests
{
    public class NotImplementedQuestTask : IQuestTask
    {
        public int QuestId
        {
            get { return 0; }
        }

        public int TaskIndex
        {
            get { return -1; }
        }

        public bool IsCrossPromoQuestTask
        {
            get { return false; }
        }

        public double GetProgress()
        {
            return 0;
        }

        public bool IsComplete()
        {
            return false;
        }

        public void Start()
        {
        }

        public void Stop()
        {
        }

        public QuestTaskType GetTaskType()
        {
            return QuestTaskType.QuestTaskNotImplemented;
        }

        public QuestTaskMessage GetData()
        {
            return null;
        }
    }
}

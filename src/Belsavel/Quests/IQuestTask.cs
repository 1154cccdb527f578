/*
 * Contract for one task of a quest: its ids, progress and completion, listener lifetime through
 * Start and Stop, its type and its source message.
 */
using Belsavel.Core.GameContext;

namespace Belsavel.Quests
{
    public interface IQuestTask
    {
        int QuestId { get; }

        int TaskIndex { get; }

        bool IsCrossPromoQuestTask { get; }

        double GetProgress();

        bool IsComplete();

        void Start();

        void Stop();

        QuestTaskType GetTaskType();

        QuestTaskMessage GetData();
    }
}

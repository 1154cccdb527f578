/*
 * Contract for a quest: its id, tasks, rewards and chain name, and state flags such as new,
 * visible, complete, expired, recurring, guided and tutorial. It also covers timing through the
 * last-touched time and the time remaining, and lifecycle calls to start, stop, complete when
 * possible and react to completion. Tasks can be looked up by index or by task type, parents can
 * be checked by id, and the raw QuestMessage comes from GetData.
 */
using System.Collections.Generic;
using Belsavel.Core.GameContext;
using Belsavel.Rewards;

namespace Belsavel.Quests
{
    public interface IQuest
    {
        int Id { get; }

        List<IQuestTask> Tasks { get; }

        List<IReward> Rewards { get; }

        string ChainName { get; }

        bool IsNew { get; set; }

        bool IsVisible { get; }

        bool IsComplete { get; }

        bool IsExpired { get; }

        bool IsAutoStart { get; }

        bool IsCrossPromoQuest { get; }

        bool IsFeatured { get; }

        bool IsRecurring { get; }

        bool IsGuided { get; }

        bool IsTutorial { get; }

        bool HasExpiredView { get; }

        bool IsTimeDependent { get; }

        long LastTouchedTime { get; }

        bool HasMultipleParents { get; }

        int DisplayOrderFlag { get; }

        bool CanStart();

        bool CanComplete();

        void CompleteIfPossible();

        void Start();

        void Stop();

        void OnQuestCompleted();

        QuestMessage GetData();

        IQuestTask GetTaskWithIndex(int taskIndex);

        List<IQuestTask> GetTasksWithType(QuestTaskType type);

        bool IsMyParent(int parentQuestId);

        long GetTimeRemaining();

        void Touch();
    }
}

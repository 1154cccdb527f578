/*
 * Tracks one task of a quest by listening through Messenger for events under the task's event
 * name. Each event that passes the criteria becomes a fractional progress value, which is written
 * to the quest's record in QuestProgressDictionary before QuestManager is told. A task is complete
 * when progress reaches 1 or its index is among the skipped tasks. The _isListening flag keeps
 * Start from adding the listener twice and Stop from removing one that is absent.
 */
using System;
using Belsavel.Core.GameContext;
using Belsavel.Events;

namespace Belsavel.Quests
{
    public class EventQuestTask : IQuestTask
    {
        public const string InstallBinaryEventName = "InstallBinary";
        private const string CrossPromoActionPrefix = "goToUrl:";
        private const string AmountKey = "QuestCriterionMessage.exact";
        /// <summary>
        /// For these event names progress keeps the best single result instead of adding results
        /// together.
        /// </summary>
        private static readonly string[] RecordEventNames = { "HaveStarsOnWorld", "CollectBabies", "DestroyTilesSingleMove" };

        private QuestTaskMessage _message;
        private int _questId;
        private int _taskIndex;
        private bool _isListening;

        public EventQuestTask(QuestTaskMessage message, int questId, int taskIndex)
        {
            _message = message;
            _questId = questId;
            _taskIndex = taskIndex;
        }

        public int QuestId
        {
            get { return _questId; }
        }

        public int TaskIndex
        {
            get { return _taskIndex; }
        }

        public bool IsCrossPromoQuestTask
        {
            get
            {
                // True for the install task type, or for any action string beginning with the
                // cross-promotion prefix.
                return GetTaskType() == QuestTaskType.QuestTaskInstallBinary ||
                       (_message.action != null && _message.action.StartsWith(CrossPromoActionPrefix));
            }
        }

        public double GetProgress()
        {
            QuestProgressMessage progress = QuestProgressDictionary.Instance.GetProgressForQuest(_questId);
            // A missing record or task list, or an index outside the list, such as -1, reads as
            // zero progress.
            if (progress == null || progress.taskProgress == null || _taskIndex < 0 || _taskIndex >= progress.taskProgress.Count)
            {
                return 0;
            }
            return progress.taskProgress[_taskIndex];
        }

        public bool IsComplete()
        {
            QuestProgressMessage progress = QuestProgressDictionary.Instance.GetProgressForQuest(_questId);
            if (progress != null && progress.skippedTaskIds != null && progress.skippedTaskIds.Contains(_taskIndex))
            {
                return true;
            }
            return GetProgress() >= 1;
        }

        public void Start()
        {
            // Already listening or already complete: nothing to subscribe, and subscribing again
            // would register the handler twice.
            if (_isListening || IsComplete())
            {
                return;
            }

            Messenger.AddListener<IEvent>(_message.eventName, OnEventReceived);
            _isListening = true;
        }

        public void Stop()
        {
            if (!_isListening)
            {
                return;
            }

            Messenger.RemoveListener<IEvent>(_message.eventName, OnEventReceived);
            _isListening = false;
        }

        public QuestTaskType GetTaskType()
        {
            if (_message.eventName == InstallBinaryEventName)
            {
                return QuestTaskType.QuestTaskInstallBinary;
            }
            return QuestTaskType.QuestTaskEvent;
        }

        public QuestTaskMessage GetData()
        {
            return _message;
        }

        private void OnEventReceived(IEvent evt)
        {
            // Events after completion, or events failing the criteria, change nothing and notify
            // nobody.
            if (IsComplete() || !MatchesCriteria(evt))
            {
                return;
            }

            SetProgress(ProgressAfter(evt));
            // The listener is removed as soon as the task completes, before QuestManager is told.
            if (IsComplete())
            {
                Stop();
            }
            QuestManager.Instance.QuestTaskProgressed(this);
        }

        private void SetProgress(double value)
        {
            // Without a progress record for the quest nothing is stored, so GetProgress keeps
            // returning zero.
            QuestProgressMessage progress = QuestProgressDictionary.Instance.GetProgressForQuest(_questId);
            if (progress != null)
            {
                progress.SetProgressForTaskIndex(_taskIndex, value);
            }
        }

        // An event with an amount moves the task on by the amount over the criterion's target (exact), else it completes the task.
        private double ProgressAfter(IEvent evt)
        {
            int amount;
            SpendCoinsOnQuestEvent spend = evt as SpendCoinsOnQuestEvent;
            if (spend != null)
            {
                amount = spend.coinsSpent;
            }
            else
            {
                object value = Value(evt as IKeyValueMatchableHolder, AmountKey);
                if (!(value is int))
                {
                    // With no int amount under the exact key, the event completes the task
                    // outright.
                    return 1;
                }
                amount = (int)value;
            }

            // Progress is not capped at 1. With a target of 10, a stored 0.3 and an amount of 5,
            // part is 0.5: a record event gives max(0.3, 0.5)=0.5, and any other event gives 0.8.
            double part = (double)amount / TargetAmount();
            if (Array.IndexOf(RecordEventNames, _message.eventName) >= 0)
            {
                return Math.Max(GetProgress(), part);
            }
            return GetProgress() + part;
        }

        /// <summary>
        /// The target is the first positive exact in list order; with none it is 1, so part equals
        /// the raw amount.
        /// </summary>
        private int TargetAmount()
        {
            if (_message.criteria != null)
            {
                foreach (QuestCriterionMessage criterion in _message.criteria)
                {
                    if (criterion.exact > 0)
                    {
                        return criterion.exact;
                    }
                }
            }
            return 1;
        }

        private bool MatchesCriteria(IEvent evt)
        {
            SpendCoinsOnQuestEvent spend = evt as SpendCoinsOnQuestEvent;
            // A coin-spending event counts only for the quest id and task index it names.
            if (spend != null && (spend.questId != _questId || spend.taskIndex != _taskIndex))
            {
                return false;
            }

            IKeyValueMatchableHolder holder = evt as IKeyValueMatchableHolder;
            if (_message.criteria == null)
            {
                return true;
            }

            // Every criterion must pass, and within each one the name, category and rating checks
            // all have to hold; an empty name or category, or a rating of zero, skips that check.
            foreach (QuestCriterionMessage criterion in _message.criteria)
            {
                if (!string.IsNullOrEmpty(criterion.name) && !HasValue(holder, "QuestCriterionMessage.name", criterion.name))
                {
                    return false;
                }
                if (!string.IsNullOrEmpty(criterion.category) && !HasValue(holder, "QuestCriterionMessage.category", criterion.category))
                {
                    return false;
                }
                // A nonzero exact turns the rating test into equality; otherwise the event's
                // rating need only be at least the criterion's.
                if (criterion.rating > 0 && !HasRating(holder, criterion.rating, criterion.exact != 0))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the value of the first matchable with the key, or null when there is none or the
        /// event is not a holder.
        /// </summary>
        private static object Value(IKeyValueMatchableHolder holder, string key)
        {
            if (holder == null)
            {
                return null;
            }

            foreach (KeyValueMatchable matchable in holder.Matchables)
            {
                if (matchable.Key == key)
                {
                    return matchable.Value;
                }
            }
            return null;
        }

        private static bool HasValue(IKeyValueMatchableHolder holder, string key, string value)
        {
            if (holder == null)
            {
                return false;
            }

            foreach (KeyValueMatchable matchable in holder.Matchables)
            {
                // Values compare through ToString with ordinal string equality, so an int 5
                // matches the text "5".
                if (matchable.Key == key && matchable.Value != null && matchable.Value.ToString() == value)
                {
                    return true;
                }
            }
            return false;
        }

        private static bool HasRating(IKeyValueMatchableHolder holder, int rating, bool exact)
        {
            if (holder == null)
            {
                return false;
            }

            foreach (KeyValueMatchable matchable in holder.Matchables)
            {
                // One rating matchable holding a passing int is enough; values that are not ints
                // are skipped.
                if (matchable.Key == "QuestCriterionMessage.rating" && matchable.Value is int)
                {
                    int value = (int)matchable.Value;
                    if (exact ? value == rating : value >= rating)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}

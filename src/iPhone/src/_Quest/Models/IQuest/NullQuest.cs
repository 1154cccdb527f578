/*
 * Stands in for a missing quest wherever an IQuest is needed, such as out-of-range lookups in
 * QuestChain. Every flag is false, every number is zero and every action does nothing. It can
 * never start, complete, expire or be shown. Its null ChainName keeps it out of quest chains.
 */
using System.Collections.Generic;
using Belsavel.Rewards;
using Belsavel.Core.GameContext;

namespace Belsavel.Quests
{
    public class NullQuest : IQuest
    {
        public NullQuest()
        { }

        #region IQuest - Quest Meta Data
        public bool IsFeatured
        {
            get { return false; }
        }

        public bool IsNew
        {
            get { return false; }
            // Assignments are discarded, so IsNew stays false.
            set {}
        }

        public bool IsRecurring
        {
            get { return false; }
        }

        public bool IsAutoStart
        {
            get { return false; }
        }
        public bool IsCrossPromoQuest
        {
            get { return false; }
        }

        public void CompleteIfPossible()
        {
        }

        public int DisplayOrderFlag
        {
            get { return 0; }
        }
        #endregion

        #region IQuest - Quest View State
        public bool IsVisible
        {
            get { return false; }
        }

        public bool IsComplete
        {
            get { return false; }
        }

        public bool IsExpired
        {
            get { return false; }
        }

        public bool HasExpiredView
        {
            get { return false; }
        }

        public bool IsGuided
        {
            get { return false; }
        }

        public bool IsTutorial
        {
            get { return false; }
        }
        #endregion

        #region IQuest - Quest Evaluation
        public bool CanStart()
        {
            return false;
        }

        public bool CanComplete()
        {
            return false;
        }
        #endregion

        #region IQuest - Rewards
        public void OnQuestCompleted()
        {
        }
        #endregion

        #region IQuest - Simulated Quest-like Methods
        public void Start()
        {
        }

        public void Stop()
        {
        }

        /// <summary>
        /// Returns a new empty QuestMessage on each call, so its reward and cost fields read as
        /// defaults and edits to it are not kept.
        /// </summary>
        public QuestMessage GetData()
        {
            return new QuestMessage();
        }

        /// <summary>
        /// Returns a placeholder task object rather than null.
        /// </summary>
        public IQuestTask GetTaskWithIndex(int taskIndex)
        {
            return new NotImplementedQuestTask();
        }
        #endregion

        #region IQuest - Time Methods
        public bool IsTimeDependent
        {
            get { return false; }
        }

        public long GetTimeRemaining()
        {
            return 0;
        }
        #endregion


        #region IQuest Members


        /// <summary>
        /// The id is zero, and IsMyParent also returns false, so a NullQuest never links to any
        /// other quest.
        /// </summary>
        public int Id
        {
            get { return 0; }
        }

        /// <summary>
        /// Each read builds a new empty list, so anything added to it is lost.
        /// </summary>
        public List<IReward> Rewards
        {
            get { return new List<IReward>(); }
        }


        /// <summary>
        /// Like Rewards, each read gives a fresh empty list.
        /// </summary>
        public List<IQuestTask> Tasks
        {
            get { return new List<IQuestTask>(); }
        }

        public long LastTouchedTime
        {
            get { return 0; }
        }

        #endregion

        #region IQuest Members


        public void Touch()
        {
        }

        #endregion

        #region IQuest Members

        /// <summary>
        /// Unlike Tasks, this returns null rather than an empty list, so callers must check for
        /// null.
        /// </summary>
        public List<IQuestTask> GetTasksWithType(QuestTaskType type)
        {
            return null;
        }

        #endregion

        #region IQuest Members


        public string ChainName
        {
            get { return null; }
        }

        public bool HasMultipleParents
        {
            get { return false; }
        }

        public bool IsMyParent(int parentQuestId)
        {
            return false;
        }

        #endregion
    }
}

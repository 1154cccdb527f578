/*
 * Wraps one QuestMessage definition and, using it and the shared QuestProgressDictionary, answers
 * whether the quest can start and whether it is complete, expired or visible, and where it sorts.
 * The constructor builds the task list, requirement matchers and rewards once. Start starts every
 * task, reports to QuestManager and then tries CompleteIfPossible. Completion stops the tasks and
 * hands the quest to QuestManager.QuestComplete, and OnQuestCompleted applies the rewards. Expiry
 * comes from the message's deadline or time limit; once detected, it is written into the progress
 * record so it persists.
 */
using System;
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Core.GameContext;
using Belsavel.Rewards;

namespace Belsavel.Quests
{
    [System.Serializable()]
    public class Quest : IQuest, IRewardDescriptor
    {
        /// <summary>
        /// The quest definition; every descriptor property, type flag and Id reads from it.
        /// </summary>
        private QuestMessage _message;
        private List<IRequirementMatcher> _requirementMatchers;
        private List<IQuestTask> _questTasks;
        private List<IReward> _rewards;
        /// <summary>
        /// Set only by Touch and zero until then.
        /// </summary>
        private long _lastTouchedTime;

		#region Constructor
        /// <summary>
        /// _message must be set before the three builders, since SetMatchers uses Id and SetRewards
        /// passes this quest as the reward descriptor.
        /// </summary>
        public Quest(QuestMessage message)
        {
            _message = message;
            SetQuestTasks();
            SetMatchers();
            SetRewards();
        }
        #endregion

		#region IRewardDescriptor
        public int Cash
        {
            get { return _message.rewardCash; }
        }

        public int Cash2
        {
            get { return _message.rewardSecondary; }
        }

        public int Experience
        {
            get { return _message.rewardExperience; }
        }

        public int FavorPoints
        {
            get { return _message.rewardFavorPoints; }
        }

        public int Food
        {
            get { return _message.rewardFood; }
        }

        public int Stars
        {
            get { return _message.rewardStars; }
        }

        public int Energy
        {
            get { return _message.rewardEnergy; }
        }

        public int ItemId
        {
            get { return _message.rewardItemId; }
        }

        public int ItemQuantity
        {
            get { return _message.rewardItemQuantity; }
        }

        public bool ApplyItemReward
        {
            get { return true; }
        }

        public bool CheckStorageCapacity
        {
            get { return false; }
        }

        public int UnlockItemId
        {
            get { return _message.rewardUnlockItemId; }
        }

        public int UnlockCraftId
        {
            get { return _message.rewardUnlockCraftId; }
        }

        public int UnlockExpansionId
        {
            get { return _message.rewardUnlockExpansionId; }
        }


        public string Title
        {
            get { return _message.title; }
        }
		#endregion

		#region IQuest Members
        public int Id
        {
            get { return _message.questId; }
        }

        public List<IQuestTask> Tasks
        {
            get { return _questTasks; }
        }

        public List<IReward> Rewards
        {
            get { return _rewards; }
        }
        #endregion

		#region IQuest - Evaluate Completion
        public bool CanComplete()
        {
            // Find returns null when no task is incomplete, so a quest with zero tasks counts as
            // completable, and Start on such a quest completes it at once.
            if (_questTasks.Find(quest => !quest.IsComplete()) != null)
            {
                return false;
            }

            return true;
        }

        public void CompleteIfPossible()
        {
            // Expiry is recorded first, so an expired quest is stopped and then rejected by the
            // IsExpired check below.
            SetExpiredIfNeeded();

            // Once the progress record says complete, later calls return here.
            if (IsComplete || IsExpired || !CanComplete())
            {
                return;
            }

            Stop();

            QuestManager.Instance.QuestComplete(this);
        }
        #endregion

        #region IQuest - Rewards
        public void OnQuestCompleted()
        {
            GiveRewards();
        }
        #endregion

        #region External View State
        public bool IsGuided
        {
            get { return (_message.customType == (int)QuestType.GuidedQuest); }
        }

        public bool IsTutorial
        {
            get { return (_message.customType == (int)QuestType.TutorialQuest); }
        }

        public bool IsComplete
        {
            get 
            {
                // Progress lives in the shared QuestProgressDictionary, keyed by quest id; no
                // record means not complete.
                QuestProgressMessage progressMessage = QuestProgressDictionary.Instance[_message.questId];
                return (progressMessage != null && progressMessage.isComplete);
            }
        }
        #endregion

        #region Presentation Role
        /// <summary>
        /// Each flag is a distinct bit, so several can be OR-ed into one int by DisplayOrderFlag.
        /// </summary>
        private enum QuestDisplayOrder
        {
            Normal        = 0,
            Expired       = 1<<0,
            Timed         = 1<<1,
            Recurring     = 1<<2,
            Featured      = 1<<3,
            New           = 1<<4,
            CrossPromo    = 1<<5,
            Guided        = 1<<6,
        }

        public bool IsVisible
        {
            get
            {
                // Only normal, featured and recurring quests can be shown, and an expired one
                // stays visible only if its message asks for an expiration view.
                if (!(_message.customType == (int)QuestType.NormalQuest ||
                      _message.customType == (int)QuestType.FeaturedQuest ||
                      _message.customType == (int)QuestType.RecurringQuest))
                {
                    return false;
                }
                else if (IsExpired && !HasExpiredView)
                {
                    return false;
                }
                return true;
            }
        }

        public int DisplayOrderFlag
        {
            get
            {
                // Expired overrides everything else and masks every other flag, giving 1.
                if (IsExpired)
                {
                    return (int)QuestDisplayOrder.Expired;
                }

                // For example, a new, featured, timed quest gives 16 | 8 | 2 = 26, and any guided
                // quest gives at least 64.
                int quest_display_order = (int)QuestDisplayOrder.Normal;
                if(IsGuided)
                {
					quest_display_order |= (int)QuestDisplayOrder.Guided;
				}
                if(IsCrossPromoQuest)
                {
                    quest_display_order |= (int)QuestDisplayOrder.CrossPromo;
                }
                if (IsNew)
                {
                    quest_display_order |= (int)QuestDisplayOrder.New;
                }
                if (IsFeatured)
                {
                    quest_display_order |= (int)QuestDisplayOrder.Featured;
                }
                if (IsRecurring)
                {
                    quest_display_order |= (int)QuestDisplayOrder.Recurring;
                }
                if (IsTimeDependent)
                {
                    quest_display_order |= (int)QuestDisplayOrder.Timed;
                }
                return quest_display_order;
            }
        }
        #endregion

		#region Implementation Details
        
        private void SetRewards()
        {
            // Built once from this quest's descriptor values; GiveRewards applies this same list.
            _rewards = RewardFactoryManager.GetFactory().MakeRewardsWithDescriptor(this);
        }

        private void GiveRewards()
        {
            foreach (IReward reward in _rewards)
            {
                reward.Apply();
            }
        }

        #region IQuest - Evaluate CanStart
        public bool CanStart()
        {
            SetExpiredIfNeeded();
            // The conditions short-circuit in order, so parents and matchers are consulted only
            // for quests that are neither complete nor expired.
            return (!IsComplete && 
                    !IsExpired && 
                    (IsRoot() || ParentsAreComplete()) && 
                    RequirementsAreMet());
        }

        public void Start()
        {
            // Every task is started before QuestManager hears of the quest, and a quest whose
            // tasks are already done then completes at once.
            foreach (IQuestTask questTask in _questTasks)
            {
                questTask.Start();
            }

            QuestManager.Instance.QuestStarted(this);
            CompleteIfPossible();
        }

        #endregion

        public void Stop()
        {
            foreach (IQuestTask questTask in _questTasks)
            {
                questTask.Stop();
            }
        }

        #region Non-Recurring Time Dependent Quests
        /// <summary>
        /// Acts only on time-dependent quests that are already expired and have a progress record.
        /// It writes the expired flag once and stops the tasks on every such call.
        /// </summary>
        private void SetExpiredIfNeeded()
        {
            if (!IsTimeDependent || !this.IsExpired)
            {
                return;
            }

            QuestProgressMessage progress = Singleton<QuestProgressDictionary>.Instance.GetProgressForQuest(Id);
            if (progress == null)
            {
                return;
            }

            if (!progress.isExpired)
            {
                QuestProgressDictionary.Instance.SetExpired(Id);
            }
            Stop();
        }
        #endregion

        private bool IsRoot()
        {
            // A root quest has both the parentIds list and the orParentIds list null or empty.
            return (_message.parentIds == null || _message.parentIds.Length == 0) && (_message.orParentIds == null || _message.orParentIds.Length == 0);
        }

        private bool ParentsAreComplete()
        {
            // parentIds takes precedence: all listed parents must be complete, and orParentIds is
            // ignored whenever parentIds has entries.
            if (_message.parentIds != null && _message.parentIds.Length > 0)
            {
                foreach (int id in _message.parentIds)
                {
                    // A parent id that QuestManager cannot load counts as incomplete.
                    IQuest parentQuest = QuestManager.Instance.LoadQuestById(id);
                    if (parentQuest == null || !parentQuest.IsComplete)
                    {
                        return false;
                    }
                }

                return true;
            }
            else if (_message.orParentIds != null && _message.orParentIds.Length > 0)
            {
                // With only orParentIds, one complete parent is enough; for example, ids {4, 9}
                // with only 9 complete returns true.
                foreach (int id in _message.orParentIds)
                {
                    IQuest parentQuest = QuestManager.Instance.LoadQuestById(id);
                    if (parentQuest != null && parentQuest.IsComplete)
                    {
                        return true;
                    }
                }

                return false;
            }
            else
            {
                return true;
            }
        }

        private bool RequirementsAreMet()
        {
            // Every matcher built by SetMatchers must pass; with none, the requirements are met.
            foreach (IRequirementMatcher requirement in _requirementMatchers)
            {
                if (!requirement.Matches())
                {
                    return false;
                }
            }

            return true;
        }

        #endregion
		
		#region GameContext Interface
        public QuestMessage GetData()
        {
            return _message;
        }

        public IQuestTask GetTaskWithIndex(int taskIndex)
        {
            // Matches on TaskIndex, not list position, and returns null when no task has that
            // index.
            foreach (IQuestTask questTask in Tasks)
            {
                if (questTask.TaskIndex == taskIndex)
                {
                    return questTask;
                }
            }

            return null;
        }

        public List<IQuestTask> GetTasksWithType(QuestTaskType type)
        {
            // Always returns a new list, which is empty when no task matches.
            List<IQuestTask> tasks = new List<IQuestTask>();
            foreach(IQuestTask task in _questTasks)
            {
                if (task.GetTaskType().Equals (type))
                {
                    tasks.Add (task);
                }
            }

            return tasks;
        }

        #region Time Methods
        public bool IsTimeDependent
        {
            get { return ((_message.expirationTime > 0)    || // Expires after a certain time has passed.
                          (_message.timeLimit > 0)); }        // Lasts for a certain time after it's been started).
        }

        public long LastTouchedTime
        {
            get { return _lastTouchedTime; }
        }

        public void Touch()
        {
            _lastTouchedTime = TimeUtils.Now;
        }

        /// <summary>
        /// The result goes negative once the time has passed; IsExpired treats zero or less as
        /// expired.
        /// </summary>
        public long GetTimeRemaining()
        {
            if (!IsTimeDependent)
            {
                return 0;
            }

            // An absolute expirationTime takes precedence over timeLimit.
            if (_message.expirationTime > 0)
            {
                return _message.expirationTime - TimeUtils.Now;
            }
            
            if (_message.timeLimit > 0)
            {

                QuestProgressMessage progress = Singleton<QuestProgressDictionary>.Instance.GetProgressForQuest(Id);
                // Before a progress record exists, the full limit remains; afterwards time counts
                // from startTime. For example, startTime 1000, timeLimit 3600 and now 2000 give
                // 2600.
                return (progress == null)? _message.timeLimit : (progress.startTime + _message.timeLimit - TimeUtils.Now);
            }

            return 0;
        }

        public bool IsExpired
        {
            get
            {
                QuestProgressMessage progress = Singleton<QuestProgressDictionary>.Instance.GetProgressForQuest(Id);

                // A stored expired flag stays in force even if the computed time says otherwise.
                if (progress != null && progress.isExpired)
                {
                    return true;
                }

                // For example, expirationTime 500 with TimeUtils.Now at 600 gives -100, so the
                // quest is expired.
                if (IsTimeDependent && (GetTimeRemaining() <= 0))
                {
                    return true;
                }
                return false;
            }
        }

        public bool HasExpiredView
        {
            get { return (_message.expirationView != null && _message.expirationView.showExpirationView); }
        }
        #endregion

        private void SetQuestTasks()
        {
            _questTasks = new List<IQuestTask>();

            if (_message.tasks == null || _message.tasks.Length == 0)
            {
                return;
            }

            // One shared placeholder fills every slot the factory could not build, which keeps the
            // task list the same length as the message's tasks.
            IQuestTask deadQuestTask = new NotImplementedQuestTask();

            foreach (QuestTaskMessage questTaskMessage in _message.tasks)
            {
                IQuestTask task = QuestTaskFactory.MakeQuestTask(questTaskMessage, this);

                if (task != null)
                {
                    _questTasks.Add(task);
                }
                else
                {
                    _questTasks.Add (deadQuestTask);
                }
            }
        }

        private void SetMatchers()
        {
            _requirementMatchers = new List<IRequirementMatcher>();

            // A matcher is added only for each field above zero, so zero means no such
            // requirement.
            if (_message.minLevel > 0)
            {
                MinLevelMatcher minLevelMatcher = new MinLevelMatcher();
                minLevelMatcher.SetValueToCompare(_message.minLevel);
                _requirementMatchers.Add(minLevelMatcher);
            }

            if (_message.maxLevel > 0)
            {
                MaxLevelMatcher maxLevelMatcher = new MaxLevelMatcher();
                maxLevelMatcher.SetValueToCompare(_message.maxLevel);
                // Only the max-level and mutually-exclusive matchers receive this quest's id.
                maxLevelMatcher.QuestId = Id;
                _requirementMatchers.Add(maxLevelMatcher);
            }

            if (_message.minRating > 0)
            {
                MinRatingMatcher minRatingMatcher = new MinRatingMatcher();
                minRatingMatcher.SetValueToCompare("QuestMessage.minRating", _message.minRating);
                _requirementMatchers.Add(minRatingMatcher);
            }

            if (_message.releaseTime > 0)
            {
                ReleaseTimeMatcher releaseTimeMatcher = new ReleaseTimeMatcher();
                releaseTimeMatcher.SetValueToCompare(_message.releaseTime);
                _requirementMatchers.Add(releaseTimeMatcher);
            }

            if (_message.mutuallyExclusiveGroupId > 0)
            {
                MutuallyExclusiveQuestGroupMatcher mutuallyExclusiveGroupMatcher = new MutuallyExclusiveQuestGroupMatcher();
                mutuallyExclusiveGroupMatcher.GroupId = _message.mutuallyExclusiveGroupId;
                mutuallyExclusiveGroupMatcher.QuestId = Id;
                _requirementMatchers.Add(mutuallyExclusiveGroupMatcher);
            }
        }

        public bool IsNew
        {
            get
            {
                // Complete quests are never new.
                if (IsComplete)
                {
                    return false;
                }

                // The seen state is stored under the quest id as a string.
                string dateString = Id.ToString();
                return !SeenFlagManager.HasSeen(dateString, SeenFlagType.Quest);
            }
            set
            {
                string dateString = Id.ToString();
                SeenFlagManager.MarkSeen(dateString, SeenFlagType.Quest, !value);
            }
        }

        private bool IsStarted()
        {
            // A quest counts as started when a progress record exists with a positive startTime.
            QuestProgressMessage progress = Singleton<QuestProgressDictionary>.Instance.GetProgressForQuest(Id);

            if (progress == null || progress.startTime <= 0)
            {
                return false;
            }

            return true;
        }

        public bool IsFeatured
        {
            get { return (_message.customType == (int)QuestType.FeaturedQuest); }
        }

        public bool IsRecurring
        {
            get { return (_message.customType == (int)QuestType.RecurringQuest); }
        }

        public bool IsAutoStart
        {
            get
            {
                return (_message.customType == (int)QuestType.AutoStartHideQuest ||
                        _message.customType == (int)QuestType.AutoStartTutorialQuest ||
                        _message.customType == (int)QuestType.AutoStartShowQuest ||
                        _message.customType == (int)QuestType.GoalQuest ||
                        _message.customType == (int)QuestType.AutoStartGuidedQuest ||
                        _message.customType == (int)QuestType.CrossPromo);
            }
        }

        public bool IsCrossPromoQuest
        {
            get
            {
                // True as soon as any task is flagged as a cross-promo task, so a quest with no
                // tasks is not one.
                foreach(IQuestTask task in _questTasks)
                {
                    if (task.IsCrossPromoQuestTask)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        #region IQuest Members
        public string ChainName
        {
            get { return _message.chainName; }
        }

        public bool HasMultipleParents
        {
            get
            {
                // Both lists count together. For example, one parentIds entry plus one orParentIds
                // entry gives 2, and QuestChain then rejects the quest.
                int parentCount = 0;
                if(_message.parentIds != null)
                {
                    parentCount += _message.parentIds.Length;    
                }

                if (_message.orParentIds != null)
                {
                    parentCount += _message.orParentIds.Length;    
                }

                return parentCount > 1;
            }
        }

        public bool IsMyParent(int parentQuestId)
        {
            // Both lists are searched, so AND parents and OR parents alike link a quest into a
            // chain.
            if (_message.parentIds != null)
            {
                for (int i = 0; i < _message.parentIds.Length; i++)
                {
                    if (_message.parentIds[i] == parentQuestId)
                    {
                        return true;
                    }
                }
            }

            if (_message.orParentIds != null)
            {
                for (int i = 0; i < _message.orParentIds.Length; i++)
                {
                    if (_message.orParentIds[i] == parentQuestId)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion
    }
		#endregion
}

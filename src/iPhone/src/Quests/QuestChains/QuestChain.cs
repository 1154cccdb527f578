/*
 * Keeps the quests that share a chain name in parent-to-child order as they are inserted one at a
 * time, and ValidateChain then checks that the result is one linear chain. A quest with more than
 * one parent, or a failed validation, marks the chain invalid and empties it for good, so later
 * inserts are ignored. The summary properties (time remaining, expiry, reward ids, expiration
 * cost) all read from the last quest in the list.
 */
using System.Collections.Generic;
using Belsavel.Core;
using UnityEngine;

namespace Belsavel.Quests
{
    public class QuestChain
    {
        private List<IQuest> _questChainList;

        private bool _isValidChain;
        
        public QuestChain()
        {
            _questChainList = new List<IQuest>();
            _isValidChain = true;
        }

        public IQuest FirstQuest
        {
            get { return _questChainList.GetFirst(); }
        }

        public IQuest FinalQuest
        {
            get { return _questChainList.GetLast(); }
        }

        public int ChainQuestLength
        {
            get { return _questChainList.Count; }
        }

        public long ChainQuestTimeRemaining
        {
            get { return FinalQuest.GetTimeRemaining(); }
        }

        public bool ChainExpired
        {
            get { return FinalQuest.IsExpired; }
        }

        public int ChainRewardItemId
        {
            get { return FinalQuest.GetData().rewardItemId; }
        }

        public int ChainRewardUnlockCraftId
        {
            get { return FinalQuest.GetData().rewardUnlockCraftId; }
        }

        public int FinalChainExpirationRewardCost
        {
            get { return FinalQuest.GetData().expirationRewardFavorCost; }
        }

        /// <summary>
        /// An out-of-range index yields a fresh NullQuest instead of throwing, so callers get
        /// default answers.
        /// </summary>
        public IQuest GetQuestByIndex(int index)
        {
            if (index < 0 || index >= ChainQuestLength)
            {
                return new NullQuest();
            }
            return _questChainList[index];
        }

        public void InsertQuest(IQuest insertedQuest)
        {
            if (!_isValidChain)
            {
                return;
            }

            // A quest with several parents cannot sit in a linear chain, so the whole chain is
            // invalidated and emptied.
            if (insertedQuest.HasMultipleParents)
            {
                _isValidChain = false;
                _questChainList.Clear();
                return;
            }

            // Insert quest after one of its parents.
            int index = _questChainList.FindIndex(quest => insertedQuest.IsMyParent(quest.Id));
            // When no parent is in the list, FindIndex gives -1, so the quest goes to the front.
            // For example, [A, B] plus C whose parent is A gives index 1 and [A, C, B].
            index++;

            _questChainList.Insert(index, insertedQuest);
            // A child inserted earlier may sit before this quest, so it is pulled in behind it.
            MoveChildAfterParent(insertedQuest);
        }

        /// <summary>
        /// If the first child of parent sits before it, removing the child shifts parent left by
        /// one, so inserting at the old parent index lands the child right after it. For example,
        /// [C, A, B] with C a child of B becomes [A, B, C]. The recursion then repairs the moved
        /// child's own child.
        /// </summary>
        private void MoveChildAfterParent(IQuest parent)
        {
            int childIndex = _questChainList.FindIndex(quest => quest.IsMyParent(parent.Id));
            int parentIndex = _questChainList.IndexOf(parent);
            if (childIndex < 0 || childIndex > parentIndex)
            {
                return;
            }
            IQuest child = _questChainList[childIndex];
            _questChainList.RemoveAt(childIndex);
            _questChainList.Insert(parentIndex, child);
            MoveChildAfterParent(child);
        }

        public int IndexInChainQuest(IQuest findQuest)
        {
            return _questChainList.IndexOf(findQuest);
        }

        public int IndexInChainQuest(int findQuestId)
        {
            return _questChainList.FindIndex(quest => quest.Id == findQuestId);
        }

        // WARNING: ValidateChain MUST be called before ChainQuestLength for the chain to be valid.
        public bool ValidateChain()
        {
            if (!_isValidChain)
            {
                return false;
            }

            // Chains of zero or one quest fail here but are not cleared or marked invalid, unlike
            // a broken link below.
            if (_questChainList.Count <= 1)
            {
                return false;
            }

            // Each quest must name the quest before it as a parent; for example, [A, B, C] needs B
            // to list A and C to list B.
            for (int i = 1; i < _questChainList.Count; i++)
            {
                int parentQuestId = _questChainList[i - 1].Id;

                if (!_questChainList[i].IsMyParent(parentQuestId))
                {
                    _isValidChain = false;
                    _questChainList.Clear();
                    return false;
                }
            }

            return true;
        }
    }
}

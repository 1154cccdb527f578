/*
 * Turns a reward descriptor into reward objects through the current reward factory and spawns one
 * doober per reward at a given position, handing each to a shared DooberController. The controller
 * is created on first use from the collectFromTop, maxDoobersShown and dooberCollectionDelay
 * values set in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;
using Belsavel.CellBoard;
using Belsavel.Rewards;

namespace Belsavel.InteractiveReward
{
    public class InteractiveRewardManager : Singleton<InteractiveRewardManager>
    {
        public RewardDoober dooberPrefab;
        public bool collectFromTop;
        public int maxDoobersShown;
        public float dooberCollectionDelay;

        private DooberController _dooberController;

        public DooberController DooberController
        {
            get
            {
                if (_dooberController == null)
                {
                    // The inspector values are copied at creation, so later changes to these
                    // fields don't reach a controller that already exists.
                    _dooberController = new DooberController { collectFromTop = collectFromTop, maxDoobersShown = maxDoobersShown, dooberCollectionDelay = dooberCollectionDelay };
                }
                return _dooberController;
            }
        }

        public void Show(IRewardDescriptor rewardDescriptor, Vector3 position)
        {
            // With no descriptor or no factory, nothing is shown.
            if (rewardDescriptor == null || RewardFactoryManager.GetFactory() == null)
            {
                return;
            }

            List<IReward> rewards = RewardFactoryManager.GetFactory().MakeRewardsWithDescriptor(rewardDescriptor);
            foreach (IReward reward in rewards)
            {
                // Every doober starts at the same position and is parented to this manager.
                RewardDoober doober = Instantiate(dooberPrefab, position, Quaternion.identity, transform);
                doober.Init(reward);
                DooberController.Add(doober);
                Debug.Log("InteractiveRewardManager: " + reward.DisplayText() + " at " + position);
            }
        }
    }
}

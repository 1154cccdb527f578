using System.Collections.Generic;
using UnityEngine;
using Belsavel.Audio;
using Belsavel.Rewards;

namespace Belsavel.InteractiveReward
{
    public class InteractiveRewardManager : Singleton<InteractiveRewardManager>
    {
        public void Show(IRewardDescriptor rewardDescriptor, Vector3 position)
        {
            if (rewardDescriptor == null || RewardFactoryManager.GetFactory() == null)
            {
                return;
            }

            List<IReward> rewards = RewardFactoryManager.GetFactory().MakeRewardsWithDescriptor(rewardDescriptor);
            foreach (IReward reward in rewards)
            {
                reward.Apply();
                if (!string.IsNullOrEmpty(reward.InteractiveSoundName))
                {
                    AudioController.Instance.PlaySFX(reward.InteractiveSoundName);
                }
                Debug.Log("InteractiveRewardManager: " + reward.DisplayText() + " at " + position);
            }
        }
    }
}

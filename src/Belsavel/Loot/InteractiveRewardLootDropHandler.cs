/*
 * Passes each reward descriptor, in list order, to the InteractiveRewardManager singleton, which
 * shows it at the given position; an empty list shows nothing.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Belsavel.InteractiveReward;
using Belsavel.Rewards;

namespace Belsavel.Loot
{
    [Serializable]
    public class InteractiveRewardLootDropHandler
    {
        public void ApplyReward(List<IRewardDescriptor> rewards, Vector3 position) {
            for (int count = 0; count < rewards.Count; count++) {
                IRewardDescriptor rd = rewards[count];
                InteractiveRewardManager.Instance.Show(rd, position);
            }
        }
    }
}

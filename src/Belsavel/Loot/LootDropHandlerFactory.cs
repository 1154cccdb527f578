/*
 * Sends granted loot rewards to the interactive reward display at the drop position the change
 * event reports. It creates its one InteractiveRewardLootDropHandler on first use and reuses it
 * afterwards.
 */
using UnityEngine;
using System.Collections.Generic;
using Belsavel.InteractiveReward;
using Belsavel.Rewards;

namespace Belsavel.Loot
{
	public class LootDropHandlerFactory : ILootDropHandlerFactory
	{
		private InteractiveRewardLootDropHandler _interactiveRewardLootDropHandler;
		
		public LootDropHandlerFactory ()
		{
		}

		public void ApplyReward(List<IRewardDescriptor> dropRewards, ILootDropChangeEvent lootDropChangeEvent) {
			if (_interactiveRewardLootDropHandler == null) {
				_interactiveRewardLootDropHandler = new InteractiveRewardLootDropHandler();
			}
			_interactiveRewardLootDropHandler.ApplyReward(dropRewards, lootDropChangeEvent.DropPosition());
		}
	}
}

// The Unity player's part: the city-builder's loot drops: their models, the loot manager with its drop handler, the change-event hook that rolls them, and the city-builder's rewards.
using Belsavel.Core.GameContext;
using Belsavel.InteractiveReward;
using Belsavel.Loot;
using Belsavel.Rewards;
using TypeReferences;
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		private static void AddCellBoardLootModels(GameObject loader)
		{
			Model<ItemLootList>(loader, "ItemLoots", CacheDataType.System);
			Model<LootEntryList>(loader, "LootEntries", CacheDataType.System);
			Model<LootPoolList>(loader, "LootPools", CacheDataType.System);
		}

		// LootManager makes its drop handler in Awake, from the type set on it; the rewards are the city-builder's (the match-3's AppInit sets the puzzle's).
		private static void BuildCellBoardLoot(GameObject singletons)
		{
			GameObject loot = Child(singletons, "LootManager");
			loot.SetActive(false);
			loot.AddComponent<LootManager>().lootDropHandlerFactoryType = new ClassTypeReference(typeof(LootDropHandlerFactory));
			loot.AddComponent<LootChangeEventHandler>();
			loot.SetActive(true);
			Child(singletons, "InteractiveRewardManager").AddComponent<InteractiveRewardManager>();
			RewardFactoryManager.SetFactory(new CellBoardRewardFactory());
		}
	}
}

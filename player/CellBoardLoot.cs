// The Unity player's part: the city-builder's loot drops: their models, the loot manager with its drop handler, the change-event hook that rolls them, and the city-builder's rewards.
using System.Text;
using Belsavel.CellBoard;
using Belsavel.Core.GameContext;
using Belsavel.InputHandling;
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
			InteractiveRewardManager rewards = Child(singletons, "InteractiveRewardManager").AddComponent<InteractiveRewardManager>();
			rewards.dooberPrefab = Host.BuildPrefab(BuildDooberPrefab).GetComponent<RewardDoober>();
			rewards.collectFromTop = true;
			rewards.maxDoobersShown = 3;
			rewards.dooberCollectionDelay = 0.2f;
			RewardFactoryManager.SetFactory(new CellBoardRewardFactory());
		}

		// A reward shown where it dropped, collected when tapped.
		private static GameObject BuildDooberPrefab()
		{
			GameObject doober = new GameObject("Doober");
			BoxCollider collider = doober.AddComponent<BoxCollider>();
			collider.center = new Vector3(0f, 0.5f, 0f);
			collider.size = new Vector3(0.6f, 1f, 0.6f);
			doober.AddComponent<TappableObject>();
			doober.AddComponent<RewardDoober>();
			return doober;
		}
	}

	public static partial class Screen
	{
		// The doobers: each reward shown where it dropped, the top one highlighted when tapping collects from the top.
		private static void LookCellBoardDoobers(StringBuilder text)
		{
			foreach (RewardDoober doober in InteractiveRewardManager.Instance.GetComponentsInChildren<RewardDoober>(true))
			{
				Vector2 screen = Camera.main.WorldToScreenPoint(doober.GetComponent<BoxCollider>().bounds.center);
				text.AppendLine("  doober: " + doober.Reward.DisplayText() + " at " + Point(doober.transform.position) + ", touch " + Mathf.RoundToInt(screen.x) + " " + Mathf.RoundToInt(screen.y)
					+ (doober.IsVisible ? ", shown" : ", hidden") + (doober.IsHighlighted ? ", highlighted" : ""));
			}
		}
	}
}

// The Unity player's part: the game-context models of the levels, their progress, the map's vignettes, the items (boosts, energy) and the store's gem packs, as the code reads them.
using Belsavel.Core.GameContext;
using Belsavel.CurrencyShop;
using Belsavel.Game;
using Belsavel.Puzzle;
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static partial void AddGameModels(GameObject loader)
		{
			Model<PuzzleLevelDataDictionary>(loader, "LevelDatas", CacheDataType.System);
			Model<AppLevelDataDictionary>(loader, "LevelDatas", CacheDataType.System);
			Model<WorldMapVignettes>(loader, "WorldMapVignettes", CacheDataType.System);
			Model<PuzzleLevelProgressDictionary>(loader, "UserInfo", CacheDataType.User);
			Model<AppLevelProgress>(loader, "UserInfo", CacheDataType.User);
			Model<AppItemList>(loader, "Items", CacheDataType.System);
			Model<StoreProductManager>(loader, "StoreProducts", CacheDataType.System);
		}
	}
}

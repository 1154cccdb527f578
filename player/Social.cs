// The Unity player's part: Facebook's account linkers and friends' models, and the social, inbox, invite, connect and leaderboard dialogs.
using Belsavel.Core;
using Belsavel.Core.GameContext;
using Belsavel.Game;
using Belsavel.Social;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		static partial void RegisterSocialPrefabs()
		{
			Host.RegisterScene(GameScene, () =>
			{
				BuildGameScene();
				GameObject linkers = new GameObject("FacebookLinkers");
				linkers.AddComponent<FBLoginLinker>();
				linkers.AddComponent<FBLogoutLinker>();
			});
			Host.RegisterPrefab("Prefabs/GameContextComponentLoader", () =>
			{
				GameObject loader = BuildGameContextComponentLoader();
				Model<FacebookFriendsPlayingGame>(loader, "FacebookFriendsPlayingGame", CacheDataType.User);
				Model<FacebookUserInfo>(loader, "FacebookUserInfo", CacheDataType.User);
				return loader;
			});
		}
	}
}

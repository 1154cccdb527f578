/*
 * Finishes app-specific startup after shared initialization reports completion. The callback is
 * subscribed in Awake and removed in OnDestroy. When it fires, it installs the level progress and
 * puzzle reward factories and initializes the asset registry, social platform and bundle packs,
 * with preloading of downloaded bundles switched off.
 */
using Belsavel.Audio;
using Belsavel.BundlePacks;
using Belsavel.Core;
using Belsavel.Core.Initialization;
using Belsavel.Puzzle;
using Belsavel.Rewards;
using Belsavel.Social;
using UnityEngine;

namespace Belsavel.Game
{

public class AppInit : MonoBehaviour
{
    void Awake()
    {
        SharedInit.OnSharedInitFinished += SharedInitFinishedCallback;
    }

    void OnDestroy()
    {
        SharedInit.OnSharedInitFinished -= SharedInitFinishedCallback;
    }

    void SharedInitFinishedCallback()
    {
        // Game Init
        Singleton<PuzzleLevelProgressDictionary>.Instance.LevelProgressFactory = new AppLevelProgressFactory();

        // Shared Init Part 2
        if (DeviceUtils.Instance.IsLowEndDevice)
        {
            // Low-end devices get the asset registry initialized with a target frame rate of 20.
            AssetRegistry.Instance.InitializeWithTargetFrameRate(20);
        }
        else
        {
            AssetRegistry.Instance.Initialize();
        }
        SocialPlatformUtils.Instance.Initialize();

        RewardFactoryManager.SetFactory(new PuzzleRewardFactory());

        // Disable preloading downloaded asset bundles for all projects.
        Singleton<AssetManager>.Instance.shouldPreloadDownloadedAssetBundles = false;

        BundlePacksManager.Instance.Initialize();
    }
}

}

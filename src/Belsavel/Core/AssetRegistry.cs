/*
 * Resolves asset keys to asset names for a quality tier. Initialize takes the target frame rate
 * from SharedConstants when it gives a positive one and applies it to Unity. The tier then comes
 * from SharedConstants' device tier, forced to LOW for target rates from 1 to 29. GetAssetName
 * initializes lazily, then tries the tier-suffixed key, then the plain key, and finally returns
 * the key itself.
 */
using System.Collections.Generic;
using UnityEngine;
using Belsavel.Core.AppConstants;

namespace Belsavel.Core
{
    public class AssetRegistry : Singleton<AssetRegistry>
    {
        private const int kLowQualityFrameRate = 30;

        private bool _isInitialized;
        private AssetQuality _assetQuality = AssetQuality.HIGH;
        private Dictionary<string, string> _tieredAssets = new Dictionary<string, string>();

        public AssetQuality Quality
        {
            get { return _assetQuality; }
        }

        public void Initialize()
        {
            int targetFrameRate = Application.targetFrameRate;
            if (SharedConstants.IsAvailable() && SharedConstants.Instance.TargetFrameRate > 0)
            {
                targetFrameRate = SharedConstants.Instance.TargetFrameRate;
            }
            InitializeWithTargetFrameRate(targetFrameRate);
        }

        public void InitializeWithTargetFrameRate(int targetFrameRate)
        {
            if (targetFrameRate > 0)
            {
                Application.targetFrameRate = targetFrameRate;
            }

            // Resetting to HIGH and clearing the table makes reinitialization start fresh, so HIGH
            // is the tier whenever SharedConstants is unavailable and the frame rate doesn't force
            // LOW.
            _assetQuality = AssetQuality.HIGH;
            _tieredAssets.Clear();

            if (SharedConstants.IsAvailable())
            {
                _assetQuality = SharedConstants.Instance.DeviceTier;
                if (SharedConstants.Instance.QualityTieredAssets != null)
                {
                    // The table is copied, so later changes to SharedConstants' dictionary don't
                    // affect lookups here.
                    _tieredAssets = new Dictionary<string, string>(SharedConstants.Instance.QualityTieredAssets);
                }
            }

            // For example, a target of 20 forces LOW whatever the device tier, while 0 or a
            // negative value leaves the tier unchanged.
            if (targetFrameRate > 0 && targetFrameRate < kLowQualityFrameRate)
            {
                _assetQuality = AssetQuality.LOW;
            }

            _isInitialized = true;
        }

        public string GetAssetName(string assetKey)
        {
            if (!_isInitialized)
            {
                Initialize();
            }

            string assetName;
            // The tier suffix is the enum name: "tree" at MEDIUM looks up "tree_MEDIUM" first.
            // Empty names count as missing in both lookups.
            if (_tieredAssets.TryGetValue(assetKey + "_" + _assetQuality, out assetName) && !string.IsNullOrEmpty(assetName))
            {
                return assetName;
            }
            if (_tieredAssets.TryGetValue(assetKey, out assetName) && !string.IsNullOrEmpty(assetName))
            {
                return assetName;
            }
            return assetKey;
        }
    }
}

/*
 * Variant of AssetManifest whose merge lets every client entry overwrite the server entry with the
 * same key, with no md5 comparison, and which starts without a location manifest.
 */
using System.Collections.Generic;

namespace Belsavel.Core
{
    public class AssetManifestEditor : AssetManifest
    {
        public AssetManifestEditor(UnityEngine.AssetBundleManifest bundleManifest) : base(bundleManifest, null) {}

        public override void UpdateLocationManifest(Dictionary<string, AssetMetaInfo> serverManifest, Dictionary<string, AssetMetaInfo> clientManifest)
        {
            _locationManifest = new Dictionary<string, AssetMetaInfo>(serverManifest);
            foreach (var key in clientManifest.Keys)
            {
                _locationManifest[key] = clientManifest[key];
            }
            CreateBundleLocationDictionary();
        }
    }
}

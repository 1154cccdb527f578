/*
 * Builds a map from each content package's name to a copy of its bundle names, when content
 * packages are available. Null packages and packages without bundles are skipped, and a later
 * package with the same name replaces an earlier one. IsInitialized becomes true even when no
 * packages were available.
 */
using System.Collections.Generic;
using Belsavel.Core;

namespace Belsavel.BundlePacks
{
    public class BundlePacksManager : Singleton<BundlePacksManager>
    {
        private Dictionary<string, List<string>> _bundlePacks = new Dictionary<string, List<string>>();

        public bool IsInitialized { get; private set; }

        public void Initialize()
        {
            _bundlePacks.Clear();
            if (ContentPackages.IsAvailable())
            {
                foreach (PackageMessage package in ContentPackages.Instance.Packages)
                {
                    if (package == null || package.bundles == null)
                    {
                        continue;
                    }
                    _bundlePacks[package.name] = new List<string>(package.bundles);
                }
            }
            IsInitialized = true;
        }
    }
}

/*
 * Reports content packages and which of them the user may download. Packages is built lazily from
 * ContentPackages and cached until the game context reports a change to that key.
 * PackagesEligibleForDownload rebuilds its set when the user's level changes or a rebuild is
 * flagged, counting a package when the level reaches its minimum or its name was added by
 * AddPackageToEligibleDownloads. Below the configured minimum download level the cached set is
 * returned unchanged.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Belsavel.Core;
using Belsavel.Core.GameContext;

namespace Belsavel.Game
{
	public class AppPackageReporter : IPackageReporter
	{
        /// <summary>
        /// Names added by hand that count as eligible whatever their minimum level.
        /// </summary>
        private HashSet<string> _packageNamesToDownloadNow = new HashSet<string>();
        private Dictionary<string, IPackage> _packagesEligibleForDownload = new Dictionary<string, IPackage>();
        /// <summary>
        /// Level the eligible set was last built for; a different current level forces a rebuild.
        /// </summary>
        private int _oldUserLevel = 0;
        private bool _shouldUpdateEligiblePackages = false;
        private Dictionary<string, IPackage> _packages = null;

        public AppPackageReporter()
        {
            // Subscribes to a static event, so the event holds this instance.
            GameContextController.OnGameContextUpdated += HandleOnGameContextUpdated;
        }

		public IDictionary<string, IPackage> Packages 
		{ 
			get 
			{ 
                if(_packages == null)
                {
                    _packages = new Dictionary<string, IPackage>();

                    if (ContentPackages.Instance != null && ContentPackages.Instance.Packages != null)
                    {
                        for(int i = 0; i < ContentPackages.Instance.Packages.Count; ++i)
                        {
                            PackageMessage packageMessage = ContentPackages.Instance.Packages[i];
                            if (packageMessage != null)
                            {
                                Package package = new Package (packageMessage);
                                // Packages are keyed by name; a duplicate name replaces the
                                // earlier entry.
                                _packages[package.Name] = package;
                            }
                        }    
                    }
                }
                
                // When ContentPackages is unavailable an empty dictionary is cached until the next
                // content update.
                return _packages;
            } 
        }

        public IDictionary<string, IPackage> PackagesEligibleForDownload
        {
            get
            {
                int currentLevel = UserInfo.Instance.Level;

                // The gate applies only when AppConstants is available; otherwise every level
                // proceeds to the rebuild check.
                if (AppConstants.IsAvailable() && currentLevel < AppConstants.Instance.MinPackageDownloadLevel)
                {
                    return _packagesEligibleForDownload;
                }

                if (_shouldUpdateEligiblePackages || currentLevel != _oldUserLevel)
                {
					// The set is cleared and refilled in place, so callers holding the dictionary
					// see the new contents.
					_packagesEligibleForDownload.Clear();
                    _oldUserLevel = currentLevel;
                    foreach (var entry in Packages)
                    {
                        bool isPackageEligible = false;

                        // For example at level 12 a package with MinLevel 10 qualifies, and one
                        // with MinLevel 20 qualifies only if its name was added by hand.
                        if(currentLevel >= entry.Value.MinLevel)
                        {
                            isPackageEligible = true;
                        }
                        else if(_packageNamesToDownloadNow.Contains(entry.Value.Name))
                        {
                            isPackageEligible = true;
                        }

                        if(isPackageEligible)
                        {
                            _packagesEligibleForDownload[entry.Value.Name] = entry.Value;
                        }
                    }
                }

                return _packagesEligibleForDownload;
            }
        }

        public void AddPackageToEligibleDownloads(string packageName)
        {
            // Adding a name twice is a no-op and does not flag a rebuild.
            if(_packageNamesToDownloadNow.Contains(packageName))
            {
                return;
            }

            _packageNamesToDownloadNow.Add(packageName);
            _shouldUpdateEligiblePackages = true;
        }

        private void HandleOnGameContextUpdated(Dictionary<string, object> updatedKeys)
        {
            if(updatedKeys.ContainsKey("ContentPackages"))
            {
                // Dropping the cache makes the next Packages read rebuild from the new content,
                // and the flag rebuilds the eligible set from it.
                _packages = null;
                _shouldUpdateEligiblePackages = true;
            }
        }
	}
}

/*
 * Exposes packages by name and the subset eligible for download, and adds a named package to that
 * subset.
 */
using System.Collections.Generic;

namespace Belsavel.Core
{
    public interface IPackageReporter
    {
        IDictionary<string, IPackage> Packages { get; }

        IDictionary<string, IPackage> PackagesEligibleForDownload { get; }

        void AddPackageToEligibleDownloads(string packageName);
    }
}

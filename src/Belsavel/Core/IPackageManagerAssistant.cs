/*
 * Takes a collection of packages and returns them as a list in the order it chooses.
 */
using System.Collections.Generic;

namespace Belsavel.Core
{
    public interface IPackageManagerAssistant
    {
        IList<IPackage> PrioritizePackages(ICollection<IPackage> packages);
    }
}

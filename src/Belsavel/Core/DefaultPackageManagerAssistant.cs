/*
 * Sorts packages by ascending Priority, so 0 comes before 5; OrderBy is stable, so ties keep their
 * input order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Belsavel.Core
{
  public class DefaultPackageManagerAssistant : IPackageManagerAssistant
  {
    public IList<IPackage> PrioritizePackages(ICollection<IPackage> packages)
    {
      return packages.OrderBy(p => p.Priority).ToList();
    }
  }
}

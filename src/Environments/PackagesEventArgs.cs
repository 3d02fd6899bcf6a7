/*
 * Event data carrying one or more packages, always exposed as an array.
 */
namespace Rhino.Runtime.Code.Environments;

using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Event arguments for packages
/// </summary>
public class PackagesEventArgs  : System.EventArgs
{
  public IPackage[] Packages { get; }

  public PackagesEventArgs(IPackage package)
  {
    Packages = new IPackage[] { package };
  }

  public PackagesEventArgs(IEnumerable<IPackage> packages)
  {
    // ToArray enumerates the source once and stores a separate array, so later changes to the
    // source do not show through Packages.
    Packages = packages.ToArray();
  }
}

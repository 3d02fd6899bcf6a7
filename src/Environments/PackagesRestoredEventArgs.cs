/*
 * Event data pairing a Code object with the packages restored for it; both values are set once in
 * the constructor.
 */
using System.Collections.Generic;

namespace Rhino.Runtime.Code.Environments
{
  public class PackagesRestoredEventArgs : PackageEventArgs
  {
    public Code Code { get; }

    public IEnumerable<IPackage> Packages { get; }

    public PackagesRestoredEventArgs(Code code, IEnumerable<IPackage> packages)
    {
      this.Code = code;
      this.Packages = packages;
    }
  }
}

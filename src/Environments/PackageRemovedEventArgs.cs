/*
 * Event data carrying the package that was removed, fixed at construction.
 */
namespace Rhino.Runtime.Code.Environments
{
  public class PackageRemovedEventArgs : PackageEventArgs
  {
    public IPackage Package { get; }

    public PackageRemovedEventArgs(IPackage package)
    {
      Package = package;
    }
  }
}

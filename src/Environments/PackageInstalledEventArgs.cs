/*
 * Event data carrying the package that was installed, fixed at construction.
 */
namespace Rhino.Runtime.Code.Environments
{
  public class PackageInstalledEventArgs : PackageEventArgs
  {
    public IPackage Package { get; }

    public PackageInstalledEventArgs(IPackage package)
    {
      Package = package;
    }
  }
}

/*
 * Converts a NuGet version into the package version type, keeping base defaults for negative parts
 * or an empty release label.
 */
using NuGet.Versioning;


namespace Rhino.Runtime.Code.Environments
{
  public sealed class NuGetPackageVersion : PackageVersion
  {
    public NuGetPackageVersion(NuGetVersion version)
    {
      Major = version.Major > -1 ? version.Major : Major;
      Minor = version.Minor > -1 ? version.Minor : Minor;
      Patch = version.Patch > -1 ? version.Patch : Patch;
      PreRelease = string.IsNullOrEmpty(version.Release) ? PreRelease : version.Release;
      // The revision is copied only when it is above zero, so a zero revision keeps the default
      // Build.
      Build = version.Revision > 0 ? version.Revision : Build;
    }
  }

}

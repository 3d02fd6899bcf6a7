/*
 * Concrete package version. The numeric constructors build version text and hand it to the base
 * parser. The conversion constructors copy the parts straight across, keeping the base defaults
 * for any part that is negative or empty.
 */
using System;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Environments
{
  public class PackageVersion : PackageVersionSpec
  {
    /// <summary>
    /// Built with the parameterless constructor, so every part keeps the base default.
    /// </summary>
    public static PackageVersion Zero { get; } = new PackageVersion();

    [DataConstructor]
    protected PackageVersion() { }
    public PackageVersion(uint major) : base($"{major}") { }
    public PackageVersion(uint major, uint minor) : base($"{major}.{minor}") { }
    public PackageVersion(uint major, uint minor, uint patch) : base($"{major}.{minor}.{patch}") { }
    /// <summary>
    /// The prerelease label is added after a dash only when it is not blank, e.g. (1,2,3,"beta")
    /// gives "1.2.3-beta" and a blank label gives "1.2.3".
    /// </summary>
    public PackageVersion(uint major, uint minor, uint patch, string prerelease) : base($"{major}.{minor}.{patch}{(string.IsNullOrWhiteSpace(prerelease) ? string.Empty : "-" + prerelease)}") { }
    /// <summary>
    /// The build number follows a plus sign, e.g. (1,2,3,"",7) gives "1.2.3+7".
    /// </summary>
    public PackageVersion(uint major, uint minor, uint patch, string prerelease, uint build) : base($"{major}.{minor}.{patch}{(string.IsNullOrWhiteSpace(prerelease) ? string.Empty : "-" + prerelease)}+{build}") { }
    public PackageVersion(uint major, uint minor, uint patch, uint build) : base($"{major}.{minor}.{patch}+{build}") { }
    public PackageVersion(string version) : base(version) { }
    public PackageVersion(PackageVersionSpec versionSpec)
    {
      Major = versionSpec.Major > -1 ? versionSpec.Major : Major;
      Minor = versionSpec.Minor > -1 ? versionSpec.Minor : Minor;
      Patch = versionSpec.Patch > -1 ? versionSpec.Patch : Patch;
      PreRelease = string.IsNullOrEmpty(versionSpec.PreRelease) ? PreRelease : versionSpec.PreRelease;
      Build = versionSpec.Build > -1 ? versionSpec.Build : Build;
    }
    public PackageVersion(Version version)
    {
      // System.Version leaves unset parts at -1, so they keep the defaults here. Its Build becomes
      // Patch and its Revision becomes Build, e.g. new Version(1,2) sets only Major and Minor.
      Major = version.Major > -1 ? version.Major : Major;
      Minor = version.Minor > -1 ? version.Minor : Minor;
      Patch = version.Build > -1 ? version.Build : Patch;
      Build = version.Revision > -1 ? version.Revision : Build;
    }

    /// <summary>
    /// The string is first converted to a version spec and then copied part by part through the
    /// constructor above.
    /// </summary>
    public static implicit operator PackageVersion(string spec) => new PackageVersion((PackageVersionSpec)spec);
  }
}

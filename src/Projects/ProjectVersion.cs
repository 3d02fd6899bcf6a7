using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Serialization;
using System;

namespace Rhino.Runtime.Code.Projects
{
  /// <summary>
  /// Represents the version of a code project.
  /// </summary>
  // Based on https://semver.org/#semantic-versioning-specification-semver
  public class ProjectVersion : PackageVersion
  {
    public static ProjectVersion Default { get; } = new ProjectVersion(0, 1);

    public static ProjectVersion Empty { get; } = new ProjectVersion(0, 0);

    public ProjectVersion BuildVersion { get; protected set; } = Empty;

    /// <summary>
    /// Creates a project version with no settings.
    /// </summary>
    [DataConstructor]
    protected ProjectVersion()
      : base()
    {
    }

    /// <summary>
    /// Creates a project version with the given major and minor settings.
    /// </summary>
    /// <param name="major"></param>
    /// <param name="minor"></param>
    public ProjectVersion(uint major, uint minor)
      : base(major, minor)
    {
      BuildVersion = ResetBuildVersion();
    }

    /// <summary>
    /// Creates a project version with the given major, minor, and pre-release settings.
    /// </summary>
    /// <param name="major"></param>
    /// <param name="minor"></param>
    /// <param name="prerelease"></param>
    public ProjectVersion(uint major, uint minor, string prerelease)
      : base(major, minor)
    {
      PreRelease = prerelease;
      BuildVersion = ResetBuildVersion();
    }

    /// <summary>
    /// Creates a project version with the given major, minor, and patch settings.
    /// </summary>
    /// <param name="patch">Patch must be non-zero</param>
    /// <param name="major"></param>
    /// <param name="minor"></param>
    public ProjectVersion(uint major, uint minor, uint patch)
      : base(major, minor, patch)
    {
      if (patch == 0)
        throw new ArgumentException("Patch can not be zero");
      BuildVersion = ResetBuildVersion();
    }

    /// <summary>
    /// Creates a project version with the given major, minor, patch and pre-release settings.
    /// </summary>
    /// <param name="major"></param>
    /// <param name="minor"></param>
    /// <param name="prerelease"></param>
    /// <param name="patch"></param>
    public ProjectVersion(uint major, uint minor, uint patch, string prerelease)
      : base(major, minor, patch, prerelease)
    {
      if (patch == 0)
        throw new ArgumentException("Patch can not be zero");
      BuildVersion = ResetBuildVersion();
    }

    /// <summary>
    /// Creates a project version with the given major, minor, patch and build settings.
    /// </summary>
    /// <param name="major"></param>
    /// <param name="minor"></param>
    /// <param name="patch"></param>
    /// <param name="build"></param>
    public ProjectVersion(uint major, uint minor, uint patch, uint build)
      : base(major, minor, patch, build)
    {
      if (patch == 0)
        throw new ArgumentException("Patch can not be zero");
      BuildVersion = ResetBuildVersion();
    }

    /// <summary>
    /// Creates a project version with the given major, minor, patch, pre-release and build settings.
    /// </summary>
    /// <param name="major"></param>
    /// <param name="minor"></param>
    /// <param name="prerelease"></param>
    /// <param name="patch"></param>
    /// <param name="build"></param>
    public ProjectVersion(uint major, uint minor, uint patch, string prerelease, uint build)
      : base(major, minor, patch, prerelease, build)
    {
      if (patch == 0)
        throw new ArgumentException("Patch can not be zero");
      BuildVersion = ResetBuildVersion();
    }

    /// <summary>
    /// Creates a project version from the given semantic version spec string.
    /// To spec core version and pre-release use vMajor.Minor.Patch-PreReleaseLabel.PreReleaseVersion (i.e. "v0.3.1-beta.1"),
    /// see more at https://semver.org/#semantic-versioning-specification-semver.
    /// To spec FR version numbers use Major.Minor (i.e. "0.3").
    /// </summary>
    /// <param name="version">Use the form: vMajor.Minor.Patch-PreRelease.PreReleaseVersion, i.e "v1.2.3-beta.1"</param>
    public ProjectVersion(string version)
    {
      if (PackageVersionSpec.TryParseSpec(version, out int major, out int minor, out int patch, out string prerelease, out int build))
      {
        Major = major;
        Minor = minor;
        Patch = patch;
        PreRelease = prerelease;
        Build = build;
      }
      BuildVersion = ResetBuildVersion();
    }

    /// <summary>
    /// Creates an project version from a version.
    /// </summary>
    /// <param name="version"></param>
    public ProjectVersion(Version version) : base(version)
    {
      BuildVersion = ResetBuildVersion();
    }

    /// <summary>
    /// Creates an project version from another project version.
    /// </summary>
    /// <param name="version"></param>
    public ProjectVersion(ProjectVersion version) : base(version)
    {
      BuildVersion = version.BuildVersion;
    }

    /// <inheritdoc cref="PackageVersion"/>
    protected ProjectVersion(uint major, uint minor, uint patch, uint build, string prerelease) : base(major, minor, patch, prerelease, build)
    {
    }

    /// <summary>
    /// Initializes a new instance of a code project version with the given build version and patch values.
    /// </summary>
    /// <param name="patch">Build version patch value.</param>
    /// <param name="build">Build version build value.</param>
    public ProjectVersion WithPatch(uint patch, uint build)
    {
      BuildVersion = ResetBuildVersion(patch, build);
      return this;
    }

    /// <summary>
    /// Returns a CLR <see cref="Version"/> that approximates the <see cref="ProjectVersion"/>.
    /// </summary>
    public Version ToVersion()
    {
      return new Version(BuildVersion.Major, BuildVersion.Minor, BuildVersion.Patch, BuildVersion.Build);
    }

    /// <summary>
    /// Returns the next project version number for a project.
    /// </summary>
    public static ProjectVersion Next(uint major, uint minor = 0)
    {
      var (patch, build) = NextPatch();
      return new ProjectVersion(major, minor, patch, build);
    }

    /// <summary>
    /// Gets a build version that can be used for a project, with an incremental release and patch.
    /// </summary>
    /// <returns>ProjectVersion</returns>
    protected ProjectVersion ResetBuildVersion()
    {
      if (Patch < 0 || Build < 0)
      {
        var (patch, build) = NextPatch();
        var p = Patch >= 0 ? (uint)Patch : patch;
        var b = Build >= 0 ? (uint)Build : build;
        return ResetBuildVersion(p, b);
      }
      else
        return ResetBuildVersion((uint)Patch, (uint)Build);
    }

    /// <summary>
    /// Gets a build version that can be used for a project, with an incremental release and patch.
    /// </summary>
    /// <returns>ProjectVersion</returns>
    /// <param name="patch">Valid range is 0-65,534</param>
    /// <param name="build">Valid range is 0-65,534</param>
    protected ProjectVersion ResetBuildVersion(uint patch, uint build)
    {
      int major = (Major >= 0) ? Major : 0;
      uint minor = (uint)((Minor >= 0) ? Minor : 0);
      return new ProjectVersion((uint)major, minor, patch, build, PreRelease);
    }

    protected static (uint, uint) NextPatch()
    {
      var start = new DateTime(2000, 1, 1);
      var end = DateTime.Now;
      var diff = (end.Ticks - start.Ticks);
      uint patch = Convert.ToUInt32((end.TimeOfDay.TotalSeconds / 2));
      var timespan = new TimeSpan(diff);
      uint days = Convert.ToUInt32(timespan.TotalDays);
      return (patch, days);
    }

    public override void Read(IReader reader)
    {
      if(PackageVersionSpec.TryParseSpec(reader.ReadString(), out int major, out int minor, out int patch, out string prerelease, out int build))
      {
        Major = major;
        Minor = minor;
        Patch = patch;
        PreRelease = prerelease;
        Build = build;
      }
      BuildVersion = ResetBuildVersion();
    }
  }
}

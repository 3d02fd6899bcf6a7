/*
 * Wraps the package version type for host releases, forwarding every constructor to the base so a
 * host version can come from numbers, a prerelease tag, a build or a System.Version.
 */
using System;

using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Platform {
  public sealed class HostVersion : PackageVersion {

    /// <summary>
    /// All-zero default Version of a Host; the Host constructors that take a version throw when
    /// given one equal to it.
    /// </summary>
    public static HostVersion Empty { get; } = new HostVersion(0, 0, 0, 0);

    #region Construtors

    /// <summary>
    /// Default private constructor for deserialization.
    /// </summary>
    [DataConstructor]
    private HostVersion() : base() { }

    public HostVersion(uint major) : base(major) { }

    public HostVersion(uint major, uint minor) : base(major, minor) { }

    public HostVersion(uint major, uint minor, uint patch) : base(major, minor, patch) { }

    public HostVersion(uint major, uint minor, uint patch, string prerelease) : base(major, minor, patch, prerelease) { }

    public HostVersion(uint major, uint minor, uint patch, string prerelease, uint build) : base(major, minor, patch, prerelease, build) { }

    public HostVersion(uint major, uint minor, uint patch, uint build) : base(major, minor, patch, build) { }

    public HostVersion(Version version) : base(version) { }

    #endregion

    /// <summary>
    /// Lets a System.Version be passed wherever a HostVersion is expected.
    /// </summary>
    public static implicit operator HostVersion(Version version) {
      return new HostVersion(version);
    }
  }
}

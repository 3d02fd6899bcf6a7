/*
 * Version requirement that HostSpec.Matches checks a host's version against; it compares with the
 * exact rule, treats specs as equal on the four numbers, and reads either separate number fields
 * or the base format.
 */
using System;

using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Platform {
  public sealed class HostVersionSpec : PackageVersion, IEquatable<HostVersionSpec> {
    /// <summary>
    /// Default version of a HostSpec, which leaves the version field out when writing a spec whose
    /// Version is this instance.
    /// </summary>
    public static HostVersionSpec Any { get; } = new HostVersionSpec();

    #region Construtors

    /// <summary>
    /// Default private constructor for deserialization.
    /// </summary>
    [DataConstructor]
    private HostVersionSpec() : base() { }

    public HostVersionSpec(uint major) : base(major) { }

    public HostVersionSpec(uint major, uint minor) : base(major, minor) { }

    public HostVersionSpec(uint major, uint minor, uint patch) : base(major, minor, patch) { }

    public HostVersionSpec(uint major, uint minor, uint patch, uint build) : base(major, minor, patch, build) { }

    public HostVersionSpec(string version) : base(version) { }

    public HostVersionSpec(Version version) : base(version) { }

    #endregion

    public bool Matches(HostVersion version) {
      return Matches(version, PackageSpec.VersionCompareRule.Exact);
    }

    #region Equality

    public bool Equals(HostVersionSpec other) {
      if(other == null) { return false; }

      if(Major == other.Major) {
        if(Minor == other.Minor) {
          if(Patch == other.Patch) {
            if(Build == other.Build) {
              return true;
            }
          }
        }
      }
      return false;
    }

    #endregion 

    #region Serialization

    /// <summary>
    /// When major is present, minor, patch and build are each optional and keep their prior values
    /// if missing; only without major does the base reader run.
    /// </summary>
    public override void Read(IReader reader) {
      if(reader.TryReadInt32("major", out int maj)) {
        Major = maj;
        if(reader.TryReadInt32("minor", out int min)) {
          Minor = min;
        }
        if(reader.TryReadInt32("patch", out int patch)) {
          Patch = patch;
        }
        if(reader.TryReadInt32("build", out int build)) {
          Build = build;
        }
      }
      else {
        base.Read(reader);
      }
    }

    #endregion 
  }
}

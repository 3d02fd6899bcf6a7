using System;

using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Platform {
  /// <summary>
  /// Defines the release version of a platform, such as Rhinoceros 5 GA, or
  /// Rhinoceros 6 WIP (Work In Progress, aka Beta).
  /// </summary>
  public sealed class HostSpec : IEquatable<Host>, ISerializable {
    #region Release Information.

    /// <summary>
    /// Returns the default Specification, which matches
    /// any platform, any release.
    /// </summary>
    public static HostSpec Any { get; } = new HostSpec();

    /// <summary>
    /// Returns the name of the platform being matched, may be null or empty to match any name.
    /// </summary>
    public string Name { get; private set; } = string.Empty;

    /// <summary>
    /// Returns the version of the platform being matched.
    /// </summary>
    public HostVersionSpec Version { get; private set; } = HostVersionSpec.Any;

    /// <summary>
    /// The target operating system of the platform.
    /// </summary>
    public TargetOS OS { get; private set; }

    /// <summary>
    /// The target architecture of the platform.
    /// </summary>
    public TargetArchitecture Architecture { get; private set; }

    #endregion

    #region Construction

    /// <summary>
    /// Default private constructor for deserialization.
    /// </summary>
    [DataConstructor]
    private HostSpec() { }

    /// <summary>
    /// Initializes the specification with the given name.
    /// </summary>
    /// <param name="name">Name to be filtered upon.</param>
    public HostSpec(
      string name,
      TargetOS os = TargetOS.Any,
      TargetArchitecture architecture = TargetArchitecture.Any) {
      Name = name;
      OS = os;
      Architecture = architecture;
    }

    /// <summary>
    /// Initializes the host with the given name and version.
    /// </summary>
    /// <param name="name">Name to be filtered upon.</param>
    /// <param name="version">Version to be filtered upon.</param>
    public HostSpec(string name, HostVersionSpec version,
      TargetOS os = TargetOS.Any, TargetArchitecture architecture = TargetArchitecture.Any)
      : this(name, os, architecture) {
      Version = version;
    }

    #endregion

    #region Equality

    public bool Matches(Host host) {
      if(host == null) { return false; }

      var name = string.IsNullOrEmpty(Name) || Name.Equals(host.Name, StringComparison.InvariantCultureIgnoreCase);
      var vers = Version.Matches(host.Version);
      var os = OS == TargetOS.Any || OS.Equals(host.OS);
      var arch = Architecture == TargetArchitecture.Any || Architecture.Equals(host.Architecture);
      if(name && vers && os && arch) {
        return true;
      }
      return false;
    }

    public bool Equals(Host other) {
      if (other == null) { return false; }

      if (string.Equals(Name, other.Name)) {
        if (OS.Equals(other.OS)) {
          if (Architecture.Equals(other.Architecture)) {
            if (Version.Equals(other.Version)) {
              return true;
            }
          }
        }
      }
      return false;
    }

    public override bool Equals(object obj) {
      if (obj is HostSpec spec) {
        return string.Equals(Name, spec.Name)
          && OS.Equals(spec.OS)
          && Architecture.Equals(spec.Architecture)
          && Equals(Version, spec.Version);
      }
      return Equals(obj as Host);
    }

    public override int GetHashCode() {
      int hash = unchecked((17 * 23) + (Name?.GetHashCode() ?? 0));
      hash = unchecked((hash * 23) + Version.GetHashCode());
      hash = unchecked((hash * 23) + OS.GetHashCode());
      hash = unchecked((hash * 23) + Architecture.GetHashCode());
      return hash;
    }

    public override string ToString() {
      return string.Format("{0} {1}", Name, Version);
    }

    #endregion

    #region Serialization

    public void Read(IReader reader) {
      if (reader.TryReadString("name", out string val)) { Name = val; }
      if (reader.TryRead<HostVersionSpec>("version", out HostVersionSpec ver)) { Version = ver; }
      if (reader.TryReadEnum<TargetOS>("os", out TargetOS os)) { OS = os; }
      if (reader.TryReadEnum<TargetArchitecture>("arch", out TargetArchitecture arch)) { Architecture = arch; }
    }

    public void Write(IWriter writer) {
      if(!string.IsNullOrWhiteSpace(Name)) { writer.WriteString("name", Name); }
      if(Version != HostVersionSpec.Any) { writer.Write("version", Version); }

      if(OS != TargetOS.Any) { writer.WriteEnum("os", OS); }
      if(Architecture != TargetArchitecture.Any) { writer.WriteEnum("arch", Architecture); }
    }

    #endregion
  }
}

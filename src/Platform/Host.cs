using System;

using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Platform {
  /// <summary>
  /// Defines the release version of a platform, such as Rhinoceros 5 GA, or
  /// Rhinoceros 6 WIP (Work In Progress, aka Beta).
  /// </summary>
  public class Host : IEquatable<Host>, ISerializable {
    #region Release Data

    public static Host None { get; } = new Host();

    /// <summary>
    /// The Name of the current process, generally this is the name of the
    /// executable (generally without extensions). It may be an empty string,
    /// as not all considered platforms are executables.
    /// </summary>
    public string ProcessName { get; protected set; } = string.Empty;

    /// <summary>
    /// The Name of the Environment, which is typically the same as the process
    /// name, unless there are multiple, distinctly named plug-ins in the same
    /// process that differ in some way.
    /// </summary>
    public string Name { get; protected set; } = string.Empty;

    /// <summary>
    /// The version of the target host..
    /// </summary>
    public HostVersion Version { get; protected set; } = HostVersion.Empty;

    /// <summary>
    /// The target runtime on which the environment will be executing code.
    /// </summary>
    public TargetOS OS { get; protected set; } = RhinoCode.TargetOS;

    /// <summary>
    /// The target architecture on which the environment will be executing code.
    /// </summary>
    public TargetArchitecture Architecture { get; protected set; } = RhinoCode.TargetArchitecture;

    #endregion

    #region Construction

    /// <summary>
    /// Default private constructor for deserialization.
    /// </summary>
    [DataConstructor]
    private Host() { }

    /// <summary>
    /// Initializes the specification with the given name.
    /// </summary>
    /// <param name="name">Name of the host.</param>
    public Host(string name) {
      if (string.IsNullOrWhiteSpace(name)) {
        throw new ArgumentException("name can not be null or empty");
      }

      this.ProcessName = name;
      this.Name = name;
    }

    /// <summary>
    /// Initializes the host with the given name and version.
    /// </summary>
    /// <param name="name">Name to be filtered upon.</param>
    /// <param name="version">Version to be filtered upon.</param>
    public Host(string name, HostVersion version) : this(name) {
      if(HostVersion.Empty == version) {
        throw new ArgumentException("version can not be empty");
      }

      Version = version;
    }

    /// <summary>
    /// Initializes the host with the given name and version.
    /// </summary>
    /// <param name="name">Name to be filtered upon.</param>
    public Host(string parent, string name) : this(name) {
      if (string.IsNullOrWhiteSpace(parent)) {
        throw new ArgumentException("parent can not be null or empty");
      }
      ProcessName = parent;
    }

    /// <summary>
    /// Initializes the host with the given name and version.
    /// </summary>
    /// <param name="name">Name to be filtered upon.</param>
    /// <param name="version">Version to be filtered upon.</param>
    public Host(string parent, string name, HostVersion version) : this(parent, name) {
      if (HostVersion.Empty == version) {
        throw new ArgumentException("version can not be empty");
      }

      Version = version;
    }

    #endregion

    #region Overrides of equality

    public bool Equals(Host other) {
      if(other == null) { return false; }

      if(ProcessName.Equals(other.ProcessName) && Name.Equals(other.Name)) {
        if(OS.Equals(other.OS)) {
          if (Architecture.Equals(other.Architecture)) {
            if(Version.Equals(other.Version)) {
              return true;
            }
          }
        }
      }
      return false;
    }

    public override bool Equals(object obj) {
      return Equals(obj as Host);
    }

    public override int GetHashCode() {
      return ProcessName.GetHashCode();
    }

    #endregion

    #region Serialization

    public void Read(IReader reader) {
      Name = reader.ReadString("name");
      ProcessName = Name;
      if (reader.TryReadString("process", out string process)) {
        ProcessName = process;
      }
      Version = reader.Read<HostVersion>("version");
      OS = reader.ReadEnum<TargetOS>("os");
      Architecture = reader.ReadEnum<TargetArchitecture>("arch");
    }

    public void Write(IWriter writer) {
      writer.WriteString("name", Name);
      if (ProcessName != Name) { writer.WriteString("process", ProcessName); }
      writer.Write("version", Version);
      writer.WriteEnum("os", OS);
      writer.WriteEnum("arch", Architecture);
    }

    #endregion
  }
}

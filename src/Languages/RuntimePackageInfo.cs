/*
 * Serializable snapshot of a runtime package's id, architecture and version, comparable both with
 * other snapshots and directly with live RuntimePackage objects. Equality requires all three
 * fields to agree. The hash uses only Id, which stays consistent with equality because equal items
 * share an Id. Read and Write use the "id", "arch" and "version" keys.
 */
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Serialization;
using System;

namespace Rhino.Runtime.Code.Languages
{
  /// <summary>
  /// Package information for serialization-safe processing.
  /// </summary>
  public class RuntimePackageInfo : ISerializable, IEquatable<RuntimePackageInfo>, IEquatable<RuntimePackage>
  {
    public string Id { get; protected set; }
    public TargetArchitecture Architecture { get; protected set; }
    public PackageVersion Version { get; protected set; }

    /// <inheritdoc/>
    [DataConstructor]
    protected RuntimePackageInfo() { }

    /// <inheritdoc/>
    public RuntimePackageInfo(RuntimePackage package)
    {
      Id = package.Id;
      Architecture = package.Architecture;
      Version = package.Version;
    }

    /// <inheritdoc/>
    public RuntimePackageInfo(string id, TargetArchitecture targetArchitecture, PackageVersion packageVersion)
    {
      Id = id;
      Architecture = targetArchitecture;
      Version = packageVersion;
    }

    /// <inheritdoc/>
    public static bool operator !=(RuntimePackageInfo left, RuntimePackageInfo right) => !(left == right);
    /// <inheritdoc/>
    public static bool operator ==(RuntimePackageInfo left, RuntimePackageInfo right)
    {
      if (left is null) return right is null;
      return left.Equals(right);
    }
    /// <inheritdoc/>
    public static bool operator !=(RuntimePackageInfo left, RuntimePackage right) => !(left == right);
    /// <inheritdoc/>
    public static bool operator ==(RuntimePackageInfo left, RuntimePackage right)
    {
      // A null info equals only a null package.
      if (left is null) return right is null;
      return left.Equals(right);
    }

    /// <inheritdoc/>
    public bool Equals(RuntimePackageInfo other)
    {
      if (other is null) return false;

      // Versions are cast to PackageVersionSpec before comparing, so the spec type's == operator
      // decides version equality.
      return Id == other.Id && Architecture == other.Architecture && (PackageVersionSpec)Version == (PackageVersionSpec)other.Version;
    }
    /// <inheritdoc/>
    public bool Equals(RuntimePackage other)
    {
      if (other is null) return false;

      return Id == other.Id && Architecture == other.Architecture && (PackageVersionSpec)Version == (PackageVersionSpec)other.Version;
    }

    /// <inheritdoc/>
    public override bool Equals(object obj)
    {
      // Dispatches by runtime type so an info can also compare equal to a matching live package.
      // Any other object falls back to object's reference equality.
      if (obj is RuntimePackageInfo info) return Equals(info);
      if (obj is RuntimePackage pkg) return Equals(pkg);
      return base.Equals(obj);
    }
    /// <inheritdoc/>
    public override int GetHashCode() => Id.GetHashCode();

    /// <inheritdoc/>
    public virtual void Read(IReader reader)
    {
      // Reads the same keys Write emits, with Version deserialized as a nested object.
      Id = reader.ReadString("id");
      Architecture = reader.ReadEnum<TargetArchitecture>("arch");
      Version = reader.Read<PackageVersion>("version");
    }
    /// <inheritdoc/>
    public virtual void Write(IWriter writer)
    {
      writer.WriteString("id", Id);
      writer.WriteEnum("arch", Architecture);
      writer.Write("version", Version);
    }
  }
}

/*
 * Serializable runtime identity whose equality and hash rest only on the target architecture. It
 * defaults to the current RhinoCode target and round-trips through the "arch" key.
 */
using Rhino.Runtime.Code.Serialization;
using System;

namespace Rhino.Runtime.Code.Languages
{
  /// <summary>
  /// Represents a runtime environment info that contains serialization-safe identification information.
  /// </summary>
  public class RuntimeInfo : ISerializable, IEquatable<RuntimeInfo>
  {
    /// <summary>
    /// Gets the runtime architecture.
    /// </summary>
    public TargetArchitecture Architecture { get; protected set; } = RhinoCode.TargetArchitecture;

    /// <inheritdoc/>
    [DataConstructor]
    public RuntimeInfo()
    { }

    /// <inheritdoc/>
    public static bool operator !=(RuntimeInfo left, RuntimeInfo right) => !(left == right);
    /// <inheritdoc/>
    public static bool operator ==(RuntimeInfo left, RuntimeInfo right)
    {
      // Two null operands compare equal, and a null left with a non-null right is unequal. A
      // non-null left defers to Equals, which returns false for a null right.
      if (left is null) return right is null;

      return left.Equals(right);
    }

    /// <inheritdoc/>
    public bool Equals(RuntimeInfo other)
    {
      if (other is null)
        return false;

      return Architecture == other.Architecture;
    }
    /// <inheritdoc/>
    public override bool Equals(object obj) => Equals(obj as RuntimeInfo);
    /// <inheritdoc/>
    public override int GetHashCode() => Architecture.GetHashCode();

    /// <inheritdoc/>
    public virtual void Read(IReader reader) => Architecture = reader.ReadEnum<TargetArchitecture>("arch");
    /// <inheritdoc/>
    public virtual void Write(IWriter writer)
    {
      // Read expects this same "arch" key, so renaming it on either side breaks reloading saved
      // infos.
      writer.WriteEnum("arch", Architecture);
    }
  }
}

/*
 * A named script parameter with a ParamType, a strictness flag and an AutoDeclare flag. Equality
 * uses name and value type only, and the hash uses the name. Params are serialized through IReader
 * and IWriter under the keys "name" and "type", plus an optional "strict".
 */
using System;
using System.Text;

using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code
{
  public class Param : ISerializable, IEquatable<Param>
  {
    public string Name { get; protected set; } = string.Empty;
    public ParamType ValueType { get; protected set; } = ParamType.Any;
    public bool IsStrict { get; protected set; } = true;
    public bool AutoDeclare { get; set; } = true;

    public string Signature
    {
      get
      {
        // The signature covers Name and the type's signature only; IsStrict and AutoDeclare
        // changes leave it unchanged.
        var src = new StringBuilder();
        src.Append(Name);
        src.Append(ValueType.Signature);
        return StorageCharData.ComputeSignature(src.ToString());
      }
    }

    [DataConstructor]
    protected Param() { }

    public Param(string name, bool strict = true)
    {
      // A null name and an empty name both raise ArgumentNullException.
      if (string.IsNullOrEmpty(name))
        throw new ArgumentNullException(nameof(name));
      Name = name;
      IsStrict = strict;
    }

    /// <summary>
    /// This chains to the name constructor for its validation and then overwrites IsStrict with the
    /// caller's value.
    /// </summary>
    public Param(string name, Type type, bool strict = true) : this(name, true)
    {
      ValueType = new ParamType(type);
      IsStrict = strict;
    }

    public Param(string name, ParamType type, bool strict = true) : this(name, true)
    {
      ValueType = type;
      IsStrict = strict;
    }

    /// <summary>
    /// Copies name, type and strictness only; AutoDeclare goes back to its default of true.
    /// </summary>
    public Param(Param param) : this(param.Name, param.ValueType, param.IsStrict)
    {
    }

    #region IEquatable
    public static bool operator ==(Param left, Param right)
    {
      if (left is null)
        return right is null;
      return left.Equals(right);
    }

    public static bool operator !=(Param left, Param right) =>
      !(left == right);

    public bool Equals(Param other)
    {
      if (other is null) return false;
      return Name.Equals(other.Name) && ValueType.Equals(other.ValueType);
    }

    public override bool Equals(object obj) => this.Equals(obj as Param);

    /// <summary>
    /// Hashing by Name alone stays consistent with Equals, because equal Params always have equal
    /// names.
    /// </summary>
    public override int GetHashCode() => Name.GetHashCode();
    #endregion

    #region Serialization
    public virtual void Read(IReader reader)
    {
      Name = reader.ReadString("name");
      ValueType = reader.Read<ParamType>("type");
      // "strict" is optional; when it is absent, IsStrict keeps the default of true.
      if (reader.TryReadBoolean("strict", out bool strict)) IsStrict = strict;
    }
    
    public virtual void Write(IWriter writer)
    {
      writer.WriteString("name", Name);
      writer.Write("type", ValueType);
      // Only a false value is written, because a missing key reads back as true.
      if (!IsStrict) writer.WriteBoolean("strict", IsStrict);
    }
    #endregion
  }
}

/*
 * Wraps a System.Type and derives from it a short name, a full name, a primitive flag and a
 * default value, all set in SetFromType; equality and hashing use the Type alone. Static factories
 * build closed generic types, and the lookups try primitive names before loaded types.
 * Serialization writes the type's full name and, for non-primitive types, its assembly name.
 * Reading falls back to object when the type cannot be loaded.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;

using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Environments;

namespace Rhino.Runtime.Code
{
  public class ParamType : ISerializable, IEquatable<ParamType>
  {
    public Type Type { get; protected set; } = typeof(object);
    /// <summary>
    /// The defaults describe object, matching the state of Any, which is built through the
    /// protected constructor.
    /// </summary>
    public string Name { get; protected set; } = typeof(object).GetTypeRepr(false);
    public string FullName { get; protected set; } = typeof(object).GetTypeRepr(true); 

    public object DefaultValue { get; protected set; }

    public bool IsPrimitive { get; protected set; } = true;

    /// <summary>
    /// The signature depends on FullName only.
    /// </summary>
    public string Signature => StorageCharData.ComputeSignature(FullName);

    public string GetShortTypeName(IEnumerable<string> namespaces)
    {
      string ns = Type.Namespace;
      string longname = FullName;
      // The namespace must match an entry exactly. For example, a type in "System.Text" keeps its
      // FullName when the list holds only "System", and a type with no namespace always gets
      // FullName.
      if (!string.IsNullOrEmpty(ns) && namespaces.Contains(ns))
        longname = Name;
      return longname;
    }

    #region Factory
    public static ParamType IEnumerableFrom(ParamType paramType) => IEnumerableFrom(paramType.Type);

    public static ParamType IEnumerableFrom(Type type) => GenericFrom(typeof(IEnumerable<>), type);

    public static ParamType IListFrom(ParamType paramType) => IListFrom(paramType.Type);

    public static ParamType IListFrom(Type type) => GenericFrom(typeof(IList<>), type);

    public static ParamType IDictionaryFrom(ParamType keyParamType, ParamType valueParamType) => IDictionaryFrom(keyParamType.Type, valueParamType.Type);

    public static ParamType IDictionaryFrom(Type keyType, Type valueType) => GenericFrom(typeof(IDictionary<,>), keyType, valueType);

    public static ParamType GenericFrom(ParamType genericParamType, params ParamType[] paramTypes) => GenericFrom(genericParamType.Type, paramTypes);

    public static ParamType GenericFrom(Type genericType, params ParamType[] paramTypes) => GenericFrom(genericType, paramTypes.Select(p => p.Type).ToArray());

    public static ParamType GenericFrom(ParamType genericParamType, params Type[] types) => GenericFrom(genericParamType.Type, types);

    /// <summary>
    /// MakeGenericType needs an open generic definition whose arity matches; for example,
    /// IDictionary&lt;,&gt; with string and int yields IDictionary&lt;string,int&gt;, while a wrong
    /// count throws ArgumentException.
    /// </summary>
    public static ParamType GenericFrom(Type genericType, params Type[] types) => new ParamType(genericType.MakeGenericType(types));

    public static bool IsPrimitiveType(string name) => name.IsPrimitive();

    public static bool IsGenericType(Type type, Type genericType) => type.IsGenericType && type.GetGenericTypeDefinition() == genericType;

    public static bool TryGetPrimitiveType(string name, out ParamType paramType)
    {
      paramType = null;
      if (name.TryGetPrimitiveType(out Type type))
      {
        paramType = new ParamType(type);
        return true;
      }

      return false;
    }

    public static bool TryGetType(string name, out ParamType paramType)
    {
      // A primitive name wins over a loaded type of the same name; on false, paramType is null.
      if (TryGetPrimitiveType(name, out paramType))
        return true;

      if (name.TryGetLoadedType(out Type type))
      {
        paramType = new ParamType(type);
        return true;
      }

      return false;
    }

    public static bool TryGetType(IEnumerable<string> namespaces, string name, out ParamType paramType)
    {
      if (TryGetPrimitiveType(name, out paramType))
        return true;

      // The lookup is narrowed to the given namespaces, so a short name can resolve when it is not
      // fully qualified.
      if (namespaces.TryGetLoadedType(name, out Type type))
      {
        paramType = new ParamType(type);
        return true;
      }

      return false;
    }

    public static string GetTypeRepr(Type type, bool full = true) => type.GetTypeRepr(full);
    #endregion

    #region ParamType Constructors
    public ParamType(Type type)
    {
      Type = type ?? throw new ArgumentNullException(nameof(type));
      // All derived members must be recomputed whenever Type is set, so SetFromType runs here and
      // at the end of Read.
      SetFromType();
    }
    #endregion

    #region Equality operators
    public static bool operator ==(ParamType left, ParamType right)
    {
      if (left is null)
        return right is null;
      return left.Equals(right);
    }

    public static bool operator !=(ParamType left, ParamType right) =>
      !(left == right);

    public bool Equals(ParamType other)
    {
      if (other is null) return false;
      return Type.Equals(other.Type);
    }

    public override bool Equals(object obj) => Equals(obj as ParamType);

    public override int GetHashCode() => Type.GetHashCode();
    #endregion

    #region Serialization
    [DataConstructor]
    protected ParamType() { }

    /// <summary>
    /// Any never runs SetFromType, so it keeps the object defaults from the property initializers
    /// and leaves DefaultValue unset.
    /// </summary>
    public static ParamType Any { get; } = new ParamType();

    public virtual void Read(IReader reader)
    {
      string name = reader.ReadString("name");
      // Primitive names resolve without an assembly, which is why Write omits the assembly for
      // them.
      if (name.TryGetPrimitiveType(out Type primitive))
      {
        Type = primitive;
      }
      else
      {
        Assembly assembly = null;
        // Any failure to build the assembly name or load the assembly is swallowed, and a type
        // that cannot be found then falls back to typeof(object).
        try { assembly = Assembly.Load(TryGetAssemblyName(reader)); }
        catch (Exception) { }
        var type = assembly?.GetType(name);
        Type = type is null ? typeof(object) : type;
      }

      SetFromType();
    }

    public virtual void Write(IWriter writer)
    {
      writer.WriteString("name", Type.FullName);
      // The assembly is written only for non-primitive names, matching the branch Read takes.
      if (!Name.IsPrimitive())
        writer.WriteString("assembly", Type.Assembly.GetName().Name);
    }
    #endregion

    #region Private methods
    private void SetFromType()
    {
      Name = Type.GetTypeRepr(false);
      FullName = Type.GetTypeRepr(true);
      IsPrimitive = Name.IsPrimitive();
      DefaultValue = Type.GetDefaultValue();
    }

    private AssemblyName TryGetAssemblyName(IReader reader)
    {
      return AssemblyPathSpec.TryGetAssemblyName(reader.ReadString("assembly"));
    }
    #endregion
  }

  public class ParamType<TType> : ParamType
  {
    /// <summary>
    /// A convenience subclass that fixes the wrapped type through the generic argument.
    /// </summary>
    public ParamType() : base(typeof(TType)) { }
  }
}

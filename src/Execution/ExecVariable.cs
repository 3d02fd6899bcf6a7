/*
 * Captures one value seen by the debugger together with its identity, display string and whether
 * it can be opened further. The public constructor builds the identity from the given name, or a
 * DebuggerDisplay name, plus the value's type, and decides CanExpand once. Expand turns the value
 * into children: dictionary entries, sequence elements, enum values, or otherwise fields and
 * properties read by reflection. Children are sorted by name, and each becomes a new ExecVariable
 * that can be expanded in turn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace Rhino.Runtime.Code.Execution
{
  public class ExecVariable : IEquatable<ExecVariable>
  {
    /// <summary>
    /// Carries a child's name, value and Static/Private flags from the expansion helpers to the
    /// protected constructor.
    /// </summary>
    protected class MemberInfo
    {
      public string Name { get; }
      public object Value { get; }
      public ExecVariableAttribute Attributes { get; }

      public MemberInfo(string name, object value, ExecVariableAttribute attributes = ExecVariableAttribute.Empty)
      {
        Name = name;
        Value = value;
        Attributes = attributes;
      }
    }

    /// <summary>
    /// Runtime types never shown as expandable; matching is on the exact type, so derived types are
    /// not caught by this list.
    /// </summary>
    static readonly Type[] s_nonExpandables = new[]
    {
      typeof(bool),
      typeof(byte),
      typeof(sbyte),
      typeof(decimal),
      typeof(double),
      typeof(float),
      typeof(int),
      typeof(uint),
      typeof(nint),
      typeof(nuint),
      typeof(long),
      typeof(ulong),
      typeof(short),
      typeof(ushort),
      typeof(char),
      typeof(Guid),
      typeof(object),
      typeof(string),
      typeof(ExecVariable),
      typeof(Random),
      typeof(void)
    };

    /// <summary>
    /// The four groups ExpandMembers walks; each also decides the Static and Private flags of the
    /// members it yields.
    /// </summary>
    private const BindingFlags STATIC_PUBLIC = BindingFlags.Static | BindingFlags.Public;
    private const BindingFlags STATIC_PRIVATE = BindingFlags.Static | BindingFlags.NonPublic;
    private const BindingFlags INSTANCE_PUBLIC = BindingFlags.Instance | BindingFlags.Public;
    private const BindingFlags INSTANCE_PRIVATE = BindingFlags.Instance | BindingFlags.NonPublic;

    protected readonly object m_value;
    protected readonly string m_valueRepr;
    protected readonly Type m_valueType;

    /// <summary>
    /// Reads the Name of a DebuggerDisplayAttribute declared directly on the value's runtime type,
    /// ignoring inherited ones, and returns true only for a non-empty name.
    /// </summary>
    public static bool TryGetDebuggerDisplayName(object value, out string name)
    {
      name = null;

      if (value is null)
        return false;

      var attribs = value.GetType().GetCustomAttributes(typeof(DebuggerDisplayAttribute), false);
      if (attribs != null && attribs.Length > 0)
      {
        name = (attribs[0] as DebuggerDisplayAttribute).Name;
        return !string.IsNullOrEmpty(name);
      }
      return false;
    }

    /// <summary>
    /// On false the state is Never only as a placeholder, so callers must test the return value
    /// before using it.
    /// </summary>
    public static bool TryGetDebuggerBrowsable(object value, out DebuggerBrowsableState state)
    {
      state = DebuggerBrowsableState.Never;

      if (value is null)
        return false;

      var attribs = (value as System.Reflection.MemberInfo ?? value.GetType()).GetCustomAttributes(typeof(DebuggerBrowsableAttribute), false);
      if (attribs != null && attribs.Length > 0)
      {
        state = (attribs[0] as DebuggerBrowsableAttribute).State;
        return true;
      }
      return false;
    }

    public ExecVariableIdentity Id { get; }
    public ExecVariableKind Kind { get; } = ExecVariableKind.FrameVariable;
    public ExecVariableAttribute Attributes { get; }
    public bool CanExpand { get; private set; }

    protected ExecVariable(string id, string typeId, object value, string valueRepr, ExecVariableKind kind = ExecVariableKind.FrameVariable, ExecVariableAttribute attribs = ExecVariableAttribute.Empty, bool canExpand = false)
      : this(new ExecVariableIdentity(id, typeId), value, valueRepr, kind, attribs, canExpand)
    { }

    /// <summary>
    /// Lets a subclass supply its own representation and expandability instead of having them
    /// derived from the value.
    /// </summary>
    protected ExecVariable(ExecVariableIdentity id, object value, string valueRepr, ExecVariableKind kind = ExecVariableKind.FrameVariable, ExecVariableAttribute attribs = ExecVariableAttribute.Empty, bool canExpand = false)
    {
      m_value = value;
      m_valueRepr = valueRepr;
      m_valueType = m_value?.GetType();

      Id = id;
      Kind = kind;
      Attributes = attribs;
      CanExpand = canExpand;
    }

    /// <summary>
    /// A DebuggerDisplay name replaces the given id. The type part of the identity is the value's
    /// type representation, or for null the value representation itself.
    /// </summary>
    public ExecVariable(string id, object value, ExecVariableKind kind = ExecVariableKind.FrameVariable, ExecVariableAttribute attribs = ExecVariableAttribute.Empty)
    {
      m_value = value;
      m_valueRepr = ParamValue.GetValueRepr(m_value);
      m_valueType = m_value?.GetType();

      if (TryGetDebuggerDisplayName(m_value, out string name))
        id = name;

      string valueType;
      if (m_value is not null)
        valueType = ParamType.GetTypeRepr(m_value?.GetType(), true);
      else
        valueType = m_valueRepr;

      Id = new ExecVariableIdentity(id, valueType);
      Kind = kind;
      Attributes = attribs;
      CanExpand = GetExpandable(m_value, m_valueType);
    }

    protected ExecVariable(MemberInfo memberInfo) : this(memberInfo.Name, memberInfo.Value, ExecVariableKind.FrameVariable, memberInfo.Attributes)
    { }

    public string GetValueRepr() => m_valueRepr;

    public bool TryGetValue(out object value)
    {
      value = null;

      if (m_value is null)
        return false;

      value = m_value;
      return true;
    }

    public bool TryGetValue<T>(out T value)
    {
      /*
       * NOTE:
       *  Will evaluate through comparison of TV : T, so T may also be
       *  of parent type relative to TV.
       */

      value = default(T);

      if (m_value is null)
        return false;

      if (typeof(T).IsAssignableFrom(m_valueType))
      {
        value = (T)m_value;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Runs lazily, so nothing is read until the first child is requested. All members are gathered
    /// and sorted before any child is yielded, so a failure anywhere is logged with the variable id
    /// and rethrown before the caller sees a single child.
    /// </summary>
    public virtual IEnumerable<ExecVariable> Expand()
    {
      MemberInfo[] expandResults;
      try
      {
        /*
         * NOTE:
         *  We order on name and not on member type so that we
         *  can avoid potential member._FIELD comparison issues
         *  when some types (see: System.Type) evaluate fields with
         *  system type and string types.
         */
        expandResults = ExpandMembers().OrderBy(m => m.Name).ToArray();
      }
      catch (Exception ex)
      {
        RhinoCode.Logger.Error($"Error expanding members of \"{Id}\" | {ex}");
        throw;
      }

      foreach (var member in expandResults)
      {
        yield return new ExecVariable(member);
      }
    }

    /// <summary>
    /// IDictionary is tested before IEnumerable because every IDictionary is also IEnumerable. Each
    /// collection case stops there, so a collection's own fields and properties are not listed; a
    /// string, being IEnumerable, would list its characters. Only values matching none of the cases
    /// fall through to reflection, which walks static private, static public, instance private and
    /// then instance public members.
    /// </summary>
    protected IEnumerable<MemberInfo> ExpandMembers()
    {
      switch (m_value)
      {
        case IDictionary dictionary:
          foreach (var d in ExpandDictionary(dictionary))
            yield return d;
          yield break;

        case IEnumerable enumerable:
          foreach (var d in ExpandEnumerable(enumerable))
            yield return d;
          yield break;

        case Enum enumeration:
          foreach (var d in ExpandEnum(enumeration))
            yield return d;
          yield break;

        default:
          break;
      }

      // NOTE: static private
      foreach (var d in ExpandMembers(STATIC_PRIVATE)) 
        yield return d;
      // NOTE: static public
      foreach (var d in ExpandMembers(STATIC_PUBLIC))
        yield return d;
      // NOTE: instance private
      foreach (var d in ExpandMembers(INSTANCE_PRIVATE))
        yield return d;
      // NOTE: instance public
      foreach (var d in ExpandMembers(INSTANCE_PUBLIC))
        yield return d;
    }

    /// <summary>
    /// String keys are quoted and other keys use plain formatting, e.g. key "x" gives ["x"] and key
    /// 7 gives [7]; null keys are skipped.
    /// </summary>
    protected IEnumerable<MemberInfo> ExpandDictionary(IDictionary dictionary)
    {
      foreach (var k in dictionary.Keys)
      {
        if (k is not null)
        {
          string name;
          if (typeof(string).IsAssignableFrom(k.GetType()))
            name = $"[\"{k}\"]";
          else
            name = $"[{k}]";
          yield return new MemberInfo(name, dictionary[k]);
        }
      }
    }

    /// <summary>
    /// Elements are named by position in enumeration order: [0], [1] and so on.
    /// </summary>
    protected IEnumerable<MemberInfo> ExpandEnumerable(IEnumerable enumerable)
    {
      int index = 0;
      foreach (var value in enumerable)
      {
        yield return new MemberInfo($"[{index}]", value);
        index++;
      }
    }

    /// <summary>
    /// Lists every value the enum type defines, not just the current value, each named by its
    /// ToString.
    /// </summary>
    protected IEnumerable<MemberInfo> ExpandEnum(Enum enumeration)
    {
      int index = 0;
      foreach (var value in Enum.GetValues(enumeration.GetType()))
      {
        yield return new MemberInfo(value.ToString(), value);
        index++;
      }
    }

    /// <summary>
    /// Fields come before properties within one binding group.
    /// </summary>
    protected IEnumerable<MemberInfo> ExpandMembers(BindingFlags flags)
    {
      foreach (var field in ExpandFields(flags))
        yield return field;
      foreach (var prop in ExpandProperties(flags))
        yield return prop;
    }

    /// <summary>
    /// The flags come from the binding group, e.g. STATIC_PRIVATE yields Static | Private and
    /// INSTANCE_PUBLIC yields neither. A field whose value cannot be read is logged and left out,
    /// so one bad member does not abort the expansion.
    /// </summary>
    protected IEnumerable<MemberInfo> ExpandFields(BindingFlags flags)
    {
      var fieldAttribs = ExecVariableAttribute.Empty;
      if (flags.HasFlag(BindingFlags.Static))
        fieldAttribs |= ExecVariableAttribute.Static;
      if (flags.HasFlag(BindingFlags.NonPublic))
        fieldAttribs |= ExecVariableAttribute.Private;

      foreach (var info in m_valueType.GetFields(flags | BindingFlags.ExactBinding))
      {
        bool expandable = !TryGetDebuggerBrowsable(info, out var state) || state != DebuggerBrowsableState.Never;
        if (expandable)
        {
          bool success = true;
          object value = null;

          try
          {
            value = info.GetValue(m_value);
          }
          catch (Exception ex)
          {
            success = false;
            RhinoCode.Logger.Error($"Error getting filed value \"{info.Name}\" | {ex}");
          }

          if (success)
            yield return new MemberInfo(info.Name, value, fieldAttribs);
        }
      }
    }

    protected IEnumerable<MemberInfo> ExpandProperties(BindingFlags flags)
    {
      var propAttribs = ExecVariableAttribute.Empty;
      if (flags.HasFlag(BindingFlags.Static))
        propAttribs |= ExecVariableAttribute.Static;
      if (flags.HasFlag(BindingFlags.NonPublic))
        propAttribs |= ExecVariableAttribute.Private;

      // Indexers are left out because reading them needs arguments.
      foreach (var info in m_valueType.GetProperties(flags | BindingFlags.ExactBinding).Where(p => p.GetIndexParameters().Length == 0))
      {
        bool expandable = !TryGetDebuggerBrowsable(info, out var state) || state != DebuggerBrowsableState.Never;
        if (expandable)
        {
          bool success = true;
          object value = null;

          // Reading a property runs its getter, which may throw; such properties are logged and
          // skipped in the same way as unreadable fields.
          try
          {
            value = info.GetValue(m_value);
          }
          catch (Exception ex)
          {
            success = false;
            RhinoCode.Logger.Error($"Error getting property value \"{info.Name}\" | {ex}");
          }
          if (success)
            yield return new MemberInfo(info.Name, value, propAttribs);
        }
      }
    }

    /// <summary>
    /// Once this is called, CanExpand stays false for this instance, since nothing else sets it
    /// after construction.
    /// </summary>
    protected void OnExpandError()
    {
      CanExpand = false;
    }

    /// <summary>
    /// Cases are checked in priority order. A null value, a listed type, an enum, an empty
    /// ICollection (e.g. an empty List) or a type with no public fields or properties gives false.
    /// A non-empty collection or any other IEnumerable gives true without enumerating it.
    /// </summary>
    private static bool GetExpandable(object v, Type vt)
    {
      bool expandable;
      if (v is null || vt is null)
      {
        expandable = false;
      }
      else if (s_nonExpandables.Contains(vt))
      {
        expandable = false;
      }
      else if (v is Enum)
      {
        // NOTE: Does not expand enums for now ... whether this is a good idea or not is still undecided. (e.g. If debugger expands them, then maybe we should ...)
        expandable = false;
      }
      else if (v is ICollection c)
      {
        expandable = c.Count > 0;
      }
      else if (v is IEnumerable)
      {
        expandable = true;
      }
      else
      {
        // Only public members are checked here, although Expand also lists non-public ones.
        expandable = vt.GetFields().Any() || vt.GetProperties().Any();
      }

      // A DebuggerBrowsable attribute on the value's type can only turn expandability off, and
      // only with Collapsed; Never and RootHidden leave the result unchanged.
      if (TryGetDebuggerBrowsable(v, out DebuggerBrowsableState state))
      {
        expandable &= (state != DebuggerBrowsableState.Collapsed);
      }
      return expandable;
    }

    public static bool operator !=(ExecVariable left, ExecVariable right)
    {
      return !(left == right);
    }

    public static bool operator ==(ExecVariable left, ExecVariable right)
    {
      if ((object)left is null)
      {
        return (object)right is null;
      }
      return left.Equals(right);
    }

    /// <summary>
    /// Compares values only, not identities. Two variables holding null are equal, and a null value
    /// and a non-null value differ. Otherwise the value's own Equals decides, e.g. two boxed 3s are
    /// equal.
    /// </summary>
    public bool Equals(ExecVariable other)
    {
      if ((object)other is null)
        return false;

      bool thisHasValue = TryGetValue(out object value);
      bool otherHasValue = other.TryGetValue(out object otherValue);

      if (!thisHasValue || !otherHasValue)
      {
        return thisHasValue == otherHasValue;
      }

      // Both have values and can be compared
      return value.Equals(otherValue);
    }

    public override bool Equals(object obj) => Equals(obj as ExecVariable);

    public override int GetHashCode() => m_value?.GetHashCode() ?? 0;
  }
}

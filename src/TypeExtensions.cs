/*
 * Reflection helpers that resolve type names to loaded Types and render types and members as
 * C#-like strings. Name lookup accepts keyword aliases, short and full framework names, and
 * namespace-prefixed candidates searched across every assembly in the current AppDomain.
 * GetTypeRepr is the core renderer: it maps built-in types to keywords, recurses into array
 * element types and generic arguments, and ConvertName adds or strips the namespace according to
 * full. The constructor, method and member helpers build their strings from GetTypeRepr and
 * ConvertName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Rhino.Runtime.Code
{
  internal static class TypeExtensions
  {
    /// <summary>
    /// Matches a keyword, short or full name, for example "int", "Int32" or "System.Int32".
    /// </summary>
    public static bool IsPrimitive(this string name) => s_primitiveTypes.ContainsKey(name);
    /// <summary>
    /// Static classes are emitted as abstract and sealed, so this is true for them.
    /// </summary>
    public static bool IsStatic(this Type type) => type.IsSealed && type.IsAbstract;

    // https://stackoverflow.com/a/457708
    public static bool IsGenericType(this Type type, Type genericType)
    {
      // Walks the base-type chain, comparing generic definitions, so List<int> matches
      // typeof(List<>); interfaces are not checked and the walk stops at object.
      while (type != null && type != typeof(object))
      {
        var typeToCheck = type.IsGenericType ? type.GetGenericTypeDefinition() : type;

        if (genericType == typeToCheck)
        {
          return true;
        }

        type = type.BaseType;
      }

      return false;
    }

    public static bool TryGetPrimitiveType(this string name, out Type type)
    {
      return s_primitiveTypes.TryGetValue(name, out type);
    }

    public static bool TryGetLoadedType(this string name, out Type type)
    {
      type = null;
      // The first assembly in GetAssemblies order that resolves the name to a non-static type
      // wins; exceptions from GetType are swallowed and the search moves on.
      foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
      {
        try
        {
          var t = a.GetType(name);
          if (t is { } && !t.IsStatic())
          {
            type = t;
            return true;
          }
        }
        catch { }
      }

      return false;
    }

    public static bool TryGetLoadedType(this IEnumerable<string> namespaces, string name, out Type type)
    {
      type = null;

      // Candidates are each namespace joined with the name, then the bare name, for example
      // {"System"} with "Guid" gives "System.Guid" and "Guid". Assemblies form the outer loop, so
      // an earlier assembly wins over a better candidate in a later one.
      var types = namespaces.Select(x => x + '.' + name).Append(name).ToArray();
      foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
      {
        foreach(var n in types)
        {
          try
          {
            var t = a.GetType(n);
            if (t is { } && !t.IsStatic())
            {
              type = t;
              return true;
            }
          }
          catch { }
        }
      }

      return TryGetLoadedType(name, out type);
    }

    public static bool TryGetDefaultValue(this Type type, out object value)
    {
      value = null;
      // Only value types get a value, the zeroed instance from Activator, for example 0 for int;
      // reference types return false with null.
      if (type.IsValueType)
      {
        value = Activator.CreateInstance(type);
        return true;
      }

      return false;
    }
    public static object GetDefaultValue(this Type type) => TryGetDefaultValue(type, out var value) ? value : null;

    public static string GetCtorRepr(this ConstructorInfo ctorInfo, bool full = true) =>
      GetCallableRepr(ctorInfo, GetTypeRepr(ctorInfo.DeclaringType, full), full);
    public static string GetMethodRepr(this MethodInfo methodInfo, bool full = true)
    {

      var name = methodInfo.Name;
      // Generic methods get their type arguments, for example
      // "Cast<int>(System.Collections.IEnumerable)" when full is true.
      if (methodInfo.IsGenericMethod)
        name = GetGenericRepr(name, methodInfo.GetGenericArguments(), full);

      return GetCallableRepr(methodInfo, name, full);
    }

    /// <summary>
    /// Unlike the MethodInfo overload, this one adds no generic arguments.
    /// </summary>
    public static string GetMethodRepr(this MethodBase mbase, bool full = true)
    {
      var name = mbase.Name;
      return GetCallableRepr(mbase, name, full);
    }

    /// <summary>
    /// These three use only the member name and the declaring type's namespace.
    /// </summary>
    public static string GetEventRepr(this EventInfo eventInfo, bool full = true) =>
      ConvertName(eventInfo.DeclaringType, eventInfo.Name, full);
    public static string GetPropRepr(this PropertyInfo propInfo, bool full = true) =>
      ConvertName(propInfo.DeclaringType, propInfo.Name, full);
    public static string GetFieldRepr(this FieldInfo fieldInfo, bool full = true) =>
      ConvertName(fieldInfo.DeclaringType, fieldInfo.Name, full);

    public static string GetTypeRepr(this Type type, bool full = true)
    {
      if (type == null) { throw new ArgumentNullException(nameof(type)); }

      var name = type.FullName ?? type.Name ?? string.Empty;
      // Nested types use '+' in reflection names and are written with '.' here.
      name = name.Replace("+", ".");

      // The lookup uses the full name, so "System.Int32" becomes "int".
      if (s_primitiveNames.TryGetValue(name, out var primitive)) { return primitive; }
      // Arrays recurse on the element type, so int[][] becomes "int[][]".
      if (type.IsArray) { return GetTypeRepr(type.GetElementType(), full) + "[]"; }
      if (type.IsGenericParameter) { return type.Name; }
      if (type.IsGenericType || type.IsGenericParameter || type.IsGenericTypeDefinition || type.IsConstructedGenericType)
      {
        // The arity suffix is cut off and the arguments are rendered again. For example,
        // Dictionary<string, int> gives "System.Collections.Generic.Dictionary<string, int>", or
        // "Dictionary<string, int>" when full is false. An open definition has no type arguments
        // and gives "List<>".
        return ConvertName(type, GetGenericRepr(name, type.GenericTypeArguments, full), full);
      }

      return ConvertName(type, name, full);
    }

    /// <summary>
    /// Produces the name followed by parameter types only, without parameter names; constructors
    /// take their name from the declaring type, for example "System.Text.StringBuilder(int)".
    /// </summary>
    static string GetCallableRepr(MethodBase mbase, string name, bool full)
    {
      var ep = new StringBuilder();
      ep.Append(name);
      ep.Append('(');

      ep.Append(string.Join(", ", mbase.GetParameters().Select(p => GetTypeRepr(p.ParameterType, full))));
      ep.Append(')');

      return ep.ToString();
    }

    static string GetGenericRepr(string name, Type[] genericParams, bool full)
    {
      // Cuts at the first backtick, which also drops any bracketed argument list that a
      // constructed type's FullName carries.
      int tickIdx = name.IndexOf('`');
      if (tickIdx > -1) name = name[..tickIdx];

      var gp = new StringBuilder();
      gp.Append(name);
      gp.Append('<');
      gp.Append(string.Join(", ", genericParams.Select(gta => GetTypeRepr(gta, full))));
      gp.Append('>');
      return gp.ToString();
    }

    static string ConvertName(Type type, string name, bool full) =>
      ConvertName(type.Namespace, name, full);
    /// <summary>
    /// With full, the namespace is added unless the name already starts with it; without full, a
    /// leading "namespace." is stripped. A null or empty namespace leaves the name unchanged.
    /// </summary>
    static string ConvertName(string nameSpace, string name, bool full)
    {
      if (string.IsNullOrEmpty(nameSpace)) { return name; }

      var ns = nameSpace + '.';
      if (full)
      {
        if (name.StartsWith(ns)) { return name; }
        return nameSpace + '.' + name;
      }
      else
      {
        if (name.StartsWith(ns)) { return name[(nameSpace.Length + 1) ..]; }
        return name;
      }
    }

    /// <summary>
    /// Maps framework full names to C# keywords for GetTypeRepr, with IntPtr and UIntPtr shown as
    /// nint and nuint.
    /// </summary>
    static readonly Dictionary<string, string> s_primitiveNames = new Dictionary<string, string>
    {
      { typeof(bool).FullName, "bool" },
      { typeof(byte).FullName, "byte" },
      { typeof(sbyte).FullName, "sbyte" },
      { typeof(decimal).FullName, "decimal" },
      { typeof(double).FullName, "double" },
      { typeof(float).FullName, "float" },
      { typeof(int).FullName, "int" },
      { typeof(uint).FullName, "uint" },
      { "System.IntPtr", "nint" },
      { "System.UIntPtr", "nuint" },
      { typeof(long).FullName, "long" },
      { typeof(ulong).FullName, "ulong" },
      { typeof(short).FullName, "short" },
      { typeof(ushort).FullName, "ushort" },
      { typeof(char).FullName, "char" },
      { typeof(object).FullName, "object" },
      { typeof(string).FullName, "string" },
      { typeof(void).FullName, "void" },
    };
    /// <summary>
    /// Each type is keyed by keyword, short name and full name, except nint and nuint, which are
    /// keyed only by keyword.
    /// </summary>
    static readonly Dictionary<string, Type> s_primitiveTypes = new Dictionary<string, Type>
    {
      { "bool", typeof(bool)},
      { typeof(bool).Name, typeof(bool)},
      { typeof(bool).FullName, typeof(bool)},

      { "byte", typeof(byte)},
      { typeof(byte).Name, typeof(byte)},
      { typeof(byte).FullName, typeof(byte)},

      { "sbyte", typeof(sbyte)},
      { typeof(sbyte).Name, typeof(sbyte)},
      { typeof(sbyte).FullName, typeof(sbyte)},

      { "decimal", typeof(decimal)},
      { typeof(decimal).Name, typeof(decimal)},
      { typeof(decimal).FullName, typeof(decimal)},

      { "double", typeof(double)},
      { typeof(double).Name, typeof(double)},
      { typeof(double).FullName, typeof(double)},

      { "float", typeof(float)},
      { typeof(float).Name, typeof(float)},
      { typeof(float).FullName, typeof(float)},

      { "int", typeof(int)},
      { typeof(int).Name, typeof(int)},
      { typeof(int).FullName, typeof(int)},

      { "uint", typeof(uint)},
      { typeof(uint).Name, typeof(uint)},
      { typeof(uint).FullName, typeof(uint)},

      { "nint", typeof(System.IntPtr)},
      { "nuint", typeof(System.UIntPtr) },
      { "long", typeof(long)},
      { typeof(long).Name, typeof(long)},
      { typeof(long).FullName, typeof(long)},

      { "ulong", typeof(ulong)},
      { typeof(ulong).Name, typeof(ulong)},
      { typeof(ulong).FullName, typeof(ulong)},

      { "short", typeof(short)},
      { typeof(short).Name, typeof(short)},
      { typeof(short).FullName, typeof(short)},

      { "ushort", typeof(ushort)},
      { typeof(ushort).Name, typeof(ushort)},
      { typeof(ushort).FullName, typeof(ushort)},

      { "char", typeof(char)},
      { typeof(char).Name, typeof(char)},
      { typeof(char).FullName, typeof(char)},

      { "object", typeof(object)},
      { typeof(object).Name, typeof(object)},
      { typeof(object).FullName, typeof(object)},

      { "string", typeof(string)},
      { typeof(string).Name, typeof(string)},
      { typeof(string).FullName, typeof(string)},

      { "void", typeof(void)},
      { typeof(void).Name, typeof(void)},
      { typeof(void).FullName, typeof(void)},
    };
  }
}

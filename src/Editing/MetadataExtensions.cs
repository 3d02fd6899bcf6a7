/*
 * Reads Mono.Cecil metadata to pick out the public members of a module's types and turn them into
 * readable signature strings. The GetExported helpers filter types, constructors, fields,
 * properties, methods, events and static fields by visibility and special-name flags. The GetRepr
 * overloads build text recursively: a constructor or method becomes a name plus a parenthesised
 * parameter list, and each parameter type goes through the TypeReference overload. That overload
 * sends closed generic instances, arrays and generic definitions to their own forms, and maps
 * primitive names through TypeExtensions.
 */
using System.Linq;

using Mono.Cecil;
using Mono.Cecil.Rocks;

namespace Rhino.Runtime.Code.Editing;

public static class MetadataExtensions
{
  #region TypeDefinition

  public static bool TryGetNamespace(this TypeDefinition typeDef, out string? nameSpace)
  {
    nameSpace = typeDef.Namespace;
    return !string.IsNullOrEmpty(nameSpace);
  }

  public static bool TryGetName(this TypeDefinition typeDef, out string? name)
  {
    name = default;

    // A type with no namespace returns false and leaves name null, even though the type itself has
    // a Name.
    if (typeDef.TryGetNamespace(out string? nameSpace))
    {
      name = nameSpace! + '.' + typeDef.Name;
      return true;
    }

    return false;
  }

  public static IEnumerable<TypeDefinition> GetExportedTypes(this ModuleDefinition moduleDef)
  {
    foreach (var type in moduleDef.Types)
    {
      // A type is yielded only if it is public, carries no nested-visibility flag (nested public
      // included) and has neither special-name flag.
      if (!(
        type.IsNotPublic ||
        type.IsNestedAssembly ||
        type.IsNestedFamily ||
        type.IsNestedFamilyAndAssembly ||
        type.IsNestedFamilyOrAssembly ||
        type.IsNestedPrivate ||
        type.IsNestedPublic ||
        type.IsSpecialName ||
        type.IsRuntimeSpecialName
      ))
      {
        yield return type;
      }
    }
  }

  public static IEnumerable<TypeDefinition> GetExportedTypesUnder(this ModuleDefinition moduleDef, string nameSpace)
  {
    foreach (var type in moduleDef.GetExportedTypes())
    {
      // Types whose namespace is null or empty fail TryGetNamespace and are still yielded whatever
      // nameSpace is asked for. For example, under "A" a type in "B" is skipped, but a type with
      // no namespace is kept.
      if (type.TryGetNamespace(out var ns))
      {
        if (ns != nameSpace)
          continue;
      }

      yield return type;
    }
  }

  public static IEnumerable<MethodDefinition> GetExportedCtors(this TypeDefinition typeDef)
  {
    foreach (var ctor in typeDef.GetConstructors())
    {
      if (ctor.IsPublic)
        yield return ctor;
    }
  }

  public static IEnumerable<FieldDefinition> GetExportedFields(this TypeDefinition typeDef)
  {
    foreach (var field in typeDef.Fields)
    {
      if (field.IsPublic && !(field.IsSpecialName || field.IsRuntimeSpecialName))
        yield return field;
    }
  }

  public static IEnumerable<PropertyDefinition> GetExportedProperties(this TypeDefinition typeDef)
  {
    foreach (var prop in typeDef.Properties)
    {
      // A property counts if either accessor is public, so a private getter with a public setter
      // still qualifies.
      if ((prop.GetMethod?.IsPublic == true || prop.SetMethod?.IsPublic == true) && !(prop.IsSpecialName || prop.IsRuntimeSpecialName))
        yield return prop;
    }
  }

  public static IEnumerable<MethodDefinition> GetExportedMethods(this TypeDefinition typeDef)
  {
    foreach (var meth in typeDef.Methods)
    {
      if (meth.IsPublic && !(meth.IsConstructor || meth.IsSpecialName || meth.IsRuntimeSpecialName))
        yield return meth;
    }
  }

  public static IEnumerable<EventDefinition> GetExportedEvents(this TypeDefinition typeDef)
  {
    foreach (var evt in typeDef.Events)
    {
      // Only the add accessor's visibility is checked; the remove accessor is not consulted.
      if (evt.AddMethod?.IsPublic == true && !(evt.IsSpecialName || evt.IsRuntimeSpecialName))
        yield return evt;
    }
  }

  public static IEnumerable<Tuple<string, double>> GetExportedEnumValues(this TypeDefinition typeDef)
  {
    foreach (var field in typeDef.Fields)
    {
      if (field.Attributes.HasFlag(FieldAttributes.Static) && !field.Attributes.HasFlag(FieldAttributes.SpecialName))
        yield return new Tuple<string, double>(field.Name, Convert.ToDouble(field.Constant));
    }
  }

  #endregion

  #region MethodDefinition

  public static string GetCtorRepr(this MethodDefinition ctorDef)
  {
    var sb = new System.Text.StringBuilder();
    // The declaring type's representation takes the place of the metadata constructor name, so a
    // Point constructor with two double parameters renders as the Point representation followed by
    // both parameter representations in parentheses.
    sb.Append(ctorDef.DeclaringType.GetRepr());
    sb.Append(ctorDef.Parameters.GetRepr());
    return sb.ToString();
  }

  #endregion

  #region FieldDefinition

  public static string GetRepr(this FieldDefinition fieldDef) => fieldDef.Name;

  #endregion

  #region PropertyDefinition

  public static string GetRepr(this PropertyDefinition propeDef) => propeDef.Name;

  #endregion

  #region MethodDefinition

  public static string GetRepr(this MethodDefinition methodDef)
  {
    var sb = new System.Text.StringBuilder();
    sb.Append(methodDef.Name);
    sb.Append(methodDef.Parameters.GetRepr());
    return sb.ToString();
  }

  #endregion

  #region EventDefinition

  public static string GetRepr(this EventDefinition eventDef) => eventDef.Name;

  #endregion

  #region TypeDefinition

  public static string GetRepr(this TypeDefinition typeDef)
  {
    string repr = typeDef.Name;
    // Nested-type separators '+' become '.' before the primitive lookup and the generic handling
    // below.
    repr = repr.Replace('+', '.');

    // The primitive check runs first, so a primitive name returns TypeExtensions' representation
    // and skips the array and generic branches.
    if (TypeExtensions.TryGetPrimitiveType(repr, out Type? type))
    {
      return type!.GetTypeRepr(true);
    }

    if (typeDef.IsArray)
    {
      return typeDef.GetElementType().GetRepr() + "[]";
    }

    if (typeDef.HasGenericParameters)
    {
      // Strips the backtick arity suffix, so "Dictionary`2" becomes "Dictionary" followed by its
      // parameter list, e.g. "<TKey, TValue>".
      int idx = repr.IndexOf('`');
      if (idx > -1)
        repr = repr.Substring(0, idx);
      return repr + typeDef.GenericParameters.GetRepr();
    }

    return repr;
  }

  #region TypeReference

  public static string GetRepr(this TypeReference typeRef)
  {
    // Closed generics are routed first, so they show their arguments rather than their declared
    // parameters, e.g. List`1 over Int32 renders as "List<" plus the Int32 representation plus
    // ">".
    if (typeRef is GenericInstanceType genericInstanceType)
      return genericInstanceType.GetRepr();

    string repr = typeRef.Name;
    repr = repr.Replace('+', '.');

    if (TypeExtensions.TryGetPrimitiveType(repr, out Type? type))
    {
      return type!.GetTypeRepr(true);
    }

    if (typeRef.IsArray)
    {
      return typeRef.GetElementType().GetRepr() + "[]";
    }

    if (typeRef.HasGenericParameters)
    {
      int idx = repr.IndexOf('`');
      if (idx > -1)
        repr = repr.Substring(0, idx);
      return repr + typeRef.GenericParameters.GetRepr();
    }

    return repr;
  }

  public static string GetRepr(this GenericInstanceType typeRef)
  {
    string repr = typeRef.Name;
    repr = repr.Replace('+', '.');

    if (TypeExtensions.TryGetPrimitiveType(repr, out Type? type))
    {
      return type!.GetTypeRepr(true);
    }

    if (typeRef.IsArray)
    {
      return typeRef.GetElementType().GetRepr() + "[]";
    }

    if (typeRef.HasGenericArguments)
    {
      int idx = repr.IndexOf('`');
      if (idx > -1)
        repr = repr.Substring(0, idx);
      return repr + typeRef.GenericArguments.GetRepr();
    }

    return repr;
  }

  #endregion
  #endregion

  #region private helpers

  private static string GetRepr(this IEnumerable<ParameterDefinition> paramDefs)
  {
    var sb = new System.Text.StringBuilder();
    sb.Append('(');

    var paramDefArr = paramDefs.ToArray();
    for (int i = 0; i < paramDefArr.Length; ++i)
    {
      var paramDef = paramDefArr[i];
      // Return-value parameters are left out of the list.
      if (paramDef.IsReturnValue)
        continue;

      if (paramDef.IsOut)
      {
        sb.Append("out ");
        // For out parameters the ByReferenceType wrapper is unwrapped, so the "out " prefix stands
        // in for the by-ref marker and the element type is rendered.
        sb.Append((paramDef.ParameterType is ByReferenceType byRef ? byRef.ElementType : paramDef.ParameterType).GetRepr());
      }
      else
      {
        sb.Append(paramDef.ParameterType.GetRepr());
      }

      if (i < paramDefArr.Length - 1)
        sb.Append(", ");
    }

    sb.Append(')');
    return sb.ToString();
  }

  private static string GetRepr(this IEnumerable<TypeReference> typeRefs)
  {
    var sb = new System.Text.StringBuilder();
    sb.Append('<');
    // Each type argument is rendered recursively, so nested generics such as a list of
    // dictionaries expand fully.
    sb.Append(string.Join(", ", typeRefs.Select(tr => tr.GetRepr())));
    sb.Append('>');
    return sb.ToString();
  }

  private static string GetRepr(this IEnumerable<GenericParameter> paramDefs)
  {
    var sb = new System.Text.StringBuilder();
    sb.Append('<');
    sb.Append(string.Join(", ", paramDefs.Select(gp => gp.GetRepr())));
    sb.Append('>');
    return sb.ToString();
  }

  private static string GetRepr(this GenericParameter paramDef)
  {
    if (paramDef.HasConstraints)
    {
      // A constrained generic parameter is shown as its first constraint type instead of its own
      // name, e.g. T constrained to IComparable renders as the IComparable representation.
      return paramDef.Constraints[0].ConstraintType.GetRepr();
    }
    return paramDef.Name;
  }

  #endregion
}

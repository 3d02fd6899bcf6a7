/*
 * Assembly-level attribute that names an assembly's source. TryGetSourceName reads it back,
 * yielding null and false when the attribute is absent.
 */
using System;
using System.Reflection;

namespace Rhino.Runtime.Code.Execution
{
  [AttributeUsage(AttributeTargets.Assembly, Inherited = false, AllowMultiple = false)]
  public sealed class SourceNameAttribute : Attribute
  {
    public static bool TryGetSourceName(
      Assembly assembly,
      out string? name)
    {
      name = null;

      var attribute =
        assembly.GetCustomAttribute<SourceNameAttribute>();
      if (attribute is not null)
      {
        name = attribute.Name;
        // True whenever the attribute exists, even if its stored name is empty.
        return true;
      }

      return false;
    }

    public string Name { get; }

    public SourceNameAttribute(string name)
    {
      Name = name;
    }
  }
}

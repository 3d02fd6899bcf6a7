/*
 * Assembly-level attribute that tags an assembly with a source Guid, read back with
 * TryGetSourceId.
 */
using System;
using System.Reflection;

namespace Rhino.Runtime.Code.Execution
{
  [AttributeUsage(AttributeTargets.Assembly, Inherited = false, AllowMultiple = false)]
  public sealed class SourceIdentityAttribute : Attribute
  {
    public static bool TryGetSourceId(
      Assembly assembly,
      out Guid id)
    {
      // Stays Guid.Empty when the assembly has no such attribute.
      id = default;

      var attribute =
        assembly.GetCustomAttribute<SourceIdentityAttribute>();
      if (attribute is not null)
      {
        id = attribute.Id;
        return true;
      }

      return false;
    }

    public Guid Id { get; }

    public SourceIdentityAttribute(Guid id)
    {
      Id = id;
    }

    public SourceIdentityAttribute(string guid)
    {
      // The string must parse as a Guid, or the Guid constructor throws.
      Id = new Guid(guid);
    }
  }
}

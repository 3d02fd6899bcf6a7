using System;

namespace Rhino.Runtime.Code.Serialization
{
  /// <summary>
  /// Represents an attribute which gives an enum value a name
  /// </summary>
  [AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
  public sealed class EnumValueNameAttribute : Attribute
  {
    /// <summary>
    /// Name of this value
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// Construct an enum value name attribute with the specified name
    /// </summary>
    /// <param name="name"> name </param>
    public EnumValueNameAttribute(string name)
    {
      Name = name;
    }
  }
}

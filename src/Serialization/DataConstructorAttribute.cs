using System;

namespace Rhino.Runtime.Code.Serialization
{
  /// <summary>
  /// Attribute specified the constructor to be used when creating instances for de-serialization
  /// </summary>
  [AttributeUsage(AttributeTargets.Constructor, Inherited = false, AllowMultiple = false)]
  public sealed class DataConstructorAttribute : Attribute
  {
    /// <summary>
    /// Default constructor for attribute
    /// </summary>
    public DataConstructorAttribute() { }
  }
}

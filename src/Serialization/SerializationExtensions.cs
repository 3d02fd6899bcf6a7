/*
 * Maps an enum value to the name given by its EnumValueNameAttribute, and otherwise falls back to
 * ToString.
 */
using Rhino.Runtime.Code.Text;
using System;
using System.Xml.Serialization;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Storage.Local;
using Rhino.Runtime.Code.Storage.Remote;
using System.Reflection;

namespace Rhino.Runtime.Code.Serialization
{
  public static class SerializationExtensions
  {
    public static string GetValueName<T>(this T value) where T : Enum
    {
      var name = value.ToString();

      // For combined flags or undefined numbers, ToString gives a string that matches no field, so
      // GetField returns null and that string is kept.
      if (typeof(T).GetField(name) is FieldInfo field && field.GetCustomAttribute<EnumValueNameAttribute>() is EnumValueNameAttribute attribute)
        name = attribute.Name;
      return name;
    }
  }
}

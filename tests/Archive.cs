/*
 * Provides an in-memory IReader and IWriter for tests. It is built on DispatchProxy, so every
 * interface call lands in Invoke, which stores or looks up values by name in a dictionary. Nested
 * objects are written into child dictionaries through DataSerializerAttribute's static generic
 * Write and read back through its Read. Arrays of such objects become lists of child dictionaries.
 */
using System.Collections;
using System.Reflection;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Tests;

// The caller's archive reader and writer: named values (an unnamed one under "") in nested
// dictionaries, enough for the members the library's serializers call.
class Archive : DispatchProxy
{
  /// <summary>
  /// The dictionary is shared by reference with the caller, so values written through
  /// Writer(values) appear in that same dictionary.
  /// </summary>
  Dictionary<string, object> _values = new();

  public static IWriter Writer(Dictionary<string, object> values) => Of<IWriter>(values);
  public static IReader Reader(Dictionary<string, object> values) => Of<IReader>(values);

  static T Of<T>(Dictionary<string, object> values)
  {
    // DispatchProxy.Create returns an instance of a generated subclass of Archive that implements
    // T, and the cast reaches its field.
    var proxy = DispatchProxy.Create<T, Archive>();
    ((Archive)(object)proxy)._values = values;
    return proxy;
  }

  /// <summary>
  /// Takes the single public static method of this name on DataSerializerAttribute and closes it
  /// over type. Single throws when there are none or several.
  /// </summary>
  static object Call(string name, Type type, params object[] args) =>
    typeof(DataSerializerAttribute).GetMethods(BindingFlags.Public | BindingFlags.Static)
      .Single(m => m.Name == name).MakeGenericMethod(type).Invoke(null, args);

  static Dictionary<string, object> Write(Type type, object value)
  {
    var child = new Dictionary<string, object>();
    Call("Write", type, Writer(child), value);
    return child;
  }

  static object Read(Type type, object value) => Call("Read", type, Reader((Dictionary<string, object>)value), type);

  protected override object Invoke(MethodInfo method, object[] args)
  {
    var name = method.Name;
    var type = method.IsGenericMethod ? method.GetGenericArguments()[0] : null;
    // The first argument is the key only when the first parameter is named "name". Otherwise every
    // unnamed call shares the "" slot.
    var key = method.GetParameters().FirstOrDefault()?.Name == "name" ? (string)args[0] : "";

    if (name.StartsWith("Write"))
    {
      // A generic Write stores a child dictionary, and a generic WriteArray stores a list of them.
      // Any other Write stores its last argument as it is.
      _values[key] = name == "Write" ? Write(type, args[^1])
                   : name == "WriteArray" && type != null ? ((IEnumerable)args[^1]).Cast<object>().Select(v => Write(type, v)).ToList()
                   : args[^1];
      return null;
    }

    if (name == "GetReader")
      return Reader((Dictionary<string, object>)_values[key]);

    var found = _values.TryGetValue(key, out var stored);
    // A ReadArray over a stored list of two child dictionaries, for example, gives an array of two
    // read values of the generic type.
    object value = !found ? null
                 : name.EndsWith("ReadArray") && type != null ? ToArray(type, ((List<Dictionary<string, object>>)stored).Select(v => Read(type, v)))
                 : name.EndsWith("Read") ? Read(type, stored)
                 : stored;

    // A Try method sets its out argument to the value, or to the default of the out type, and
    // returns whether the key existed. The other methods throw on a missing key.
    if (name.StartsWith("Try"))
    {
      var outType = method.GetParameters()[^1].ParameterType.GetElementType();
      args[^1] = found ? value : outType.IsValueType ? Activator.CreateInstance(outType) : null;
      return found;
    }
    if (!found)
      throw new SerializationException($"no value {key}");
    return value;
  }

  /// <summary>
  /// Array.CreateInstance gives a typed array rather than object[], so the result fits a T[]
  /// return.
  /// </summary>
  static Array ToArray(Type type, IEnumerable<object> items)
  {
    var list = items.ToList();
    var array = Array.CreateInstance(type, list.Count);
    for (int i = 0; i < list.Count; i++) array.SetValue(list[i], i);
    return array;
  }
}

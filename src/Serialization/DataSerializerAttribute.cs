using System;
using System.Linq;
using System.Reflection;

namespace Rhino.Runtime.Code.Serialization
{
  /// <summary>
  /// Represents an attribute which determines how a data type will serialize
  /// </summary>
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, Inherited = false, AllowMultiple = false)]
  public sealed class DataSerializerAttribute : Attribute
  {
    static readonly BindingFlags s_flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    static readonly Type[] s_interfaces  = new Type[]
    {
      typeof(IDataTypeSerializer),
      typeof(IDataSerializer)
    };

    /// <summary>
    /// Type of data handled by the serializer
    /// </summary>
    public Type HandlerType { get; }

    /// <summary>
    /// Construct a serializer attribute with the specified type
    /// </summary>
    /// <param name="type"> type implementing IDataTypeConverter or IDataConverter </param>
    public DataSerializerAttribute(Type type)
    {
      if (!s_interfaces.Any(i => i.IsAssignableFrom(type)))
        throw new SerializationException(string.Format("{0} must implement {1} or {2}", type, nameof(IDataTypeSerializer), nameof(IDataSerializer)));

      HandlerType = type;
    }

    /// <summary>
    /// Serializes data using the specified serializer
    /// </summary>
    /// <typeparam name="TSerializable"> data type to serializer </typeparam>
    /// <param name="writer"> writer to write with </param>
    /// <param name="data"> data to serializer </param>
    /// <exception cref="SerializationException"></exception>
    public void Write<TSerializable>(IWriter writer, ISerializable data) where TSerializable : ISerializable
    {
      var handler = CreateHandler();

      if (handler is IDataTypeSerializer typeSerializer && typeSerializer.TryWriteType(writer, data.GetType()))
      {
        data.Write(writer);
        return;
      }

      if (handler is IDataSerializer<TSerializable> dataSerializer0 && dataSerializer0.TryWrite(writer, data))
        return;

      if (handler is IDataSerializer dataSerializer1 && dataSerializer1.TryWrite(writer, data))
        return;

      throw new SerializationException($"{handler} failed to write {data}");
    }

    /// <summary>
    /// Deserializes data using the specified serializer
    /// </summary>
    /// <typeparam name="TSerializable"> data type to read </typeparam>
    /// <param name="reader"> reader to read from </param>
    /// <returns> deserialized data </returns>
    /// <exception cref="SerializationException"></exception>
    public TSerializable Read<TSerializable>(IReader reader) where TSerializable : ISerializable
    {
      var handler = CreateHandler();

      if (handler is IDataTypeSerializer typeSerializer && typeSerializer.TryReadType(reader, out Type type))
      {
        var data0 = CreateInstance<TSerializable>(type);
        data0.Read(reader);
        return data0;
      }

      if (handler is IDataSerializer<TSerializable> dataSerializer0 && dataSerializer0.TryRead(reader, out TSerializable data1))
        return data1;

      if (handler is IDataSerializer dataSerializer1 && dataSerializer1.TryRead(reader, out ISerializable data2))
        return (TSerializable)data2;

      throw new SerializationException($"{HandlerType} failed to read");
    }

    object CreateHandler() => Activator.CreateInstance(HandlerType);

    #region Static
    /// <summary>
    /// Write a serializable peice of data
    /// </summary>
    public static void Write<TSerializable>(IWriter writer, TSerializable data) where TSerializable : ISerializable
    {
      if (TryGetSerializer(typeof(TSerializable), out DataSerializerAttribute serializer))
        serializer.Write<TSerializable>(writer, data);
      else
        data.Write(writer);
    }

    /// <summary>
    /// Reads a serializable peice of data
    /// </summary>
    public static TSerializable Read<TSerializable>(IReader reader, Type type) where TSerializable : ISerializable
    {
      TSerializable data;
      if (TryGetSerializer(type, out DataSerializerAttribute serializer))
        data = serializer.Read<TSerializable>(reader);
      else
      {
        data = CreateInstance<TSerializable>(type);
        data.Read(reader);
      }
      return data;
    }

    static bool TryGetSerializer(Type typeToConvert, out DataSerializerAttribute serializer)
    {
      if (typeToConvert.GetCustomAttribute<DataSerializerAttribute>() is DataSerializerAttribute attribute)
      {
        serializer = attribute;
        return true;
      }

      serializer = default;
      return false;
    }

    static TSerializable CreateInstance<TSerializable>(Type typeToConvert) where TSerializable : ISerializable
    {
      TSerializable data = default;
      foreach (var constructor in typeToConvert.GetConstructors(s_flags))
        if (constructor.GetCustomAttribute<DataConstructorAttribute>() is DataConstructorAttribute)
        {
          data = (TSerializable)constructor.Invoke(new object[0]);
          break;
        }

      if (data == null)
        data = (TSerializable)Activator.CreateInstance(typeToConvert);
      return data;
    }
    #endregion
  }

}

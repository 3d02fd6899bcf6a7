/*
 * Bridges the typed TryWrite and TryRead pair that concrete serializers implement to the untyped
 * IDataSerializer calls that DataSerializerAttribute falls back on. The untyped methods check or
 * widen the type and then forward to the typed ones. A false result lets the attribute try its
 * next route or throw SerializationException.
 */
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;
using Rhino.Runtime.Code.Text;
using System;
using System.Xml.Serialization;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Storage.Local;
using Rhino.Runtime.Code.Storage.Remote;

namespace Rhino.Runtime.Code.Serialization
{
  /// <summary>
  /// Base class for implementing custom type serializers specific to each data type
  /// </summary>
  public abstract class DataSerializer<TData> : IDataSerializer<TData> where TData : ISerializable
  {
    #region IDataSerializer<TSerializable>
    /// <inheritdoc />
    public abstract bool TryWrite(IWriter writer, TData data);

    /// <inheritdoc />
    public abstract bool TryRead(IReader reader, out TData data);
    #endregion

    #region IDataSerializer
    /// <inheritdoc />
    bool IDataSerializer.TryWrite(IWriter writer, ISerializable data)
    {
      // Data of any other type is refused with false rather than causing an invalid cast.
      if (data is TData cast) return TryWrite(writer, cast);
      return false;
    }

    /// <inheritdoc />
    bool IDataSerializer.TryRead(IReader reader, out ISerializable data)
    {
      // The out value must be set on every path, so it stays null when the typed read fails.
      data = null;
      if (TryRead(reader, out TData result))
      {
        data = result;
        return true;
      }
      return false;
    }
    #endregion
  }
}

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
  /// Base class for implementing type serializers for specific data types
  /// </summary>
  public abstract class DataTypeSerializer : IDataTypeSerializer
  {
    /// <inheritdoc />
    public abstract bool TryReadType(IReader reader, out Type dataType);

    /// <inheritdoc />
    public abstract bool TryWriteType(IWriter writer, Type dataType);
  }
}

/*
 * Writes and reads a System.Type, returning a bool for each call.
 */
using System;

namespace Rhino.Runtime.Code.Serialization
{
    public interface IDataTypeSerializer
    {
        bool TryWriteType(IWriter writer, Type dataType);
        bool TryReadType(IReader reader, out Type dataType);
    }
}

/*
 * Reads and writes ISerializable data, each call returning a bool. The generic form adds typed
 * overloads beside the untyped ones it inherits, so an implementer provides both sets.
 */
namespace Rhino.Runtime.Code.Serialization
{
    public interface IDataSerializer
    {
        bool TryWrite(IWriter writer, ISerializable data);
        bool TryRead(IReader reader, out ISerializable data);
    }

    public interface IDataSerializer<TData> : IDataSerializer
        where TData : ISerializable
    {
        bool TryWrite(IWriter writer, TData data);
        bool TryRead(IReader reader, out TData data);
    }
}

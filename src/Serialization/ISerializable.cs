/*
 * Lets an object read itself from an IReader and write itself to an IWriter.
 */
namespace Rhino.Runtime.Code.Serialization
{
    public interface ISerializable
    {
        void Read(IReader reader);
        void Write(IWriter writer);
    }
}

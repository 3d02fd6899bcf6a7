/*
 * Pairs a resource name with the stream holding its content.
 */
using System.IO;

namespace Rhino.Runtime.Code.Execution
{
  public class CompileResource
  {
    public string Name { get; }
    public Stream Stream { get; }

    public CompileResource(string name, Stream stream)
    {
      Name = name;
      Stream = stream;
    }
  }
}

/*
 * Defines two environ exceptions that report an assembly path, one for an unsupported runtime and
 * one for a non-assembly file.
 */
using System.Net.Http;

namespace Rhino.Runtime.Code.Environments
{
  public class InvalidAssemblyException : EnvironException
  {
    public InvalidAssemblyException(string path) : base($"{path} is not supported in this runtime") {}
  }

  public class InvalidAssemblyFileException : EnvironException
  {
    public InvalidAssemblyFileException(string path) : base($"{path} is not an assembly file") { }
  }
}

/*
 * Registry error raised for an entry that is already registered.
 */
namespace Rhino.Runtime.Code.Registry
{
  public class AlreadyRegisteredException : RegistryException
  {
    public AlreadyRegisteredException(string message)
      : base(message)
    {
    }
  }
}

/*
 * Root of the storage error types. Each constructor passes straight to Exception, and the class is
 * marked serializable like its subclasses.
 */
using System;

namespace Rhino.Runtime.Code.Storage
{
  [Serializable]
  public class StorageException: Exception
  {
    public StorageException()
      : base()
    {
    }

    public StorageException(string message)
      : base(message)
    {
    }

    public StorageException(string message, Exception inner)
      : base(message, inner)
    {
    }
  }
}

/*
 * Storage error for an unusable storage, with the standard empty, message, and
 * message-with-inner-exception constructors passed on to StorageException.
 */
using System;

namespace Rhino.Runtime.Code.Storage
{
  [Serializable]
  public class InvalidStorageException: StorageException
  {
    public InvalidStorageException()
      : base()
    {
    }

    public InvalidStorageException(string message)
      : base(message)
    {
    }

    public InvalidStorageException(string message, Exception inner)
      : base(message, inner)
    {
    }
  }
}

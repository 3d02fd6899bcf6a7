/*
 * Storage error type for the missing-storage case; its three constructors forward to
 * StorageException and add no state of their own.
 */
using System;

namespace Rhino.Runtime.Code.Storage
{
  [Serializable]
  public class StorageMissingException: StorageException
  {
    public StorageMissingException()
      : base()
    {
    }

    public StorageMissingException(string message)
      : base(message)
    {
    }

    public StorageMissingException(string message, Exception inner)
      : base(message, inner)
    {
    }
  }
}

/*
 * Storage error type for the read-only case; its three constructors forward to StorageException
 * without adding any state.
 */
using System;

namespace Rhino.Runtime.Code.Storage
{
  [Serializable]
  public class ReadOnlyStorageException: StorageException
  {
    public ReadOnlyStorageException()
      : base()
    {
    }

    public ReadOnlyStorageException(string message)
      : base(message)
    {
    }

    public ReadOnlyStorageException(string message, Exception inner)
      : base(message, inner)
    {
    }
  }
}

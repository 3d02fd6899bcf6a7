/*
 * Storage error type for state failures; it offers the usual three constructors, which forward to
 * StorageException without extra fields.
 */
using System;

namespace Rhino.Runtime.Code.Storage
{
  [Serializable]
  public class StorageStateException: StorageException
  {
    public StorageStateException()
      : base()
    {
    }

    public StorageStateException(string message)
      : base(message)
    {
    }

    public StorageStateException(string message, Exception inner)
      : base(message, inner)
    {
    }
  }
}

/*
 * Storage error that also records the address it concerns in TargetUri. The parameterless
 * constructor leaves TargetUri null, while the others set it alongside the message.
 */
using System;

namespace Rhino.Runtime.Code.Storage
{
  [Serializable]
  public class StorageSiteException: StorageException
  {
    public Uri TargetUri { get; }

    public StorageSiteException()
      : base()
    {
    }

    public StorageSiteException(string message, Uri uri)
      : base(message)
    {
      this.TargetUri = uri;
    }

    public StorageSiteException(string message, Uri uri, Exception inner)
      : base(message, inner)
    {
      this.TargetUri = uri;
    }
  }
}

/*
 * Storage error for an address that is not absolute; the offending Uri is embedded in the message.
 */
using System;

namespace Rhino.Runtime.Code.Storage
{
  [Serializable]
  public class InvalidAbsoluteUriException: StorageException
  {
    public InvalidAbsoluteUriException(Uri uri)
      : base(string.Format("Uri must be absolute ({0})", uri))
    {
    }
  }
}

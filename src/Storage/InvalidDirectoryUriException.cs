/*
 * Storage error for an address that is not a local directory; the message names the file scheme
 * and the rejected Uri.
 */
using System;

namespace Rhino.Runtime.Code.Storage
{
  [Serializable]
  public class InvalidDirectoryUriException: StorageException
  {
    public InvalidDirectoryUriException(Uri uri)
      : base(string.Format("Uri must be a local directory with {0}:// scheme ({1})", Uri.UriSchemeFile, uri))
    {
    }
  }
}

/*
 * Storage error for an address that is not a file-scheme Uri, with the rejected value in its
 * message.
 */
using System;

namespace Rhino.Runtime.Code.Storage
{
  [Serializable]
  public class InvalidFileUriException: StorageException
  {
    public InvalidFileUriException(Uri uri)
      : base(string.Format("Uri must be a {0}:/// uri ({1})", Uri.UriSchemeFile, uri))
    {
    }
  }
}

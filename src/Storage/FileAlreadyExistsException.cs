/*
 * Storage error raised with a message naming the path where a file already exists.
 */
using System;

namespace Rhino.Runtime.Code.Storage
{
  [Serializable]
  public class FileAlreadyExistsException: StorageException
  {
    public FileAlreadyExistsException(string path)
      : base("File already exists at " + path)
    {
    }
  }
}

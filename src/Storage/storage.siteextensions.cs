/*
 * File-system mutations for mutable storage libraries. Create, Move and Remove resolve relative
 * URIs against the library's Base and require absolute file URIs. They then act on the ToPath of
 * each URI and, for files, poll until the change is visible or the timeout elapses. Operations on
 * directories return true at once, and a missing target returns false.
 */
using System;
using System.IO;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Storage
{
  internal static class StorageSiteExtensions
  {
    public const int TIMEOUT_SECS = 3;

    public static bool Create(this IStorageSiteMutableLibrary storedLib, ICode code, int timeoutSeconds)
    {
      var uri = code.Uri;
      if (uri == null)
        throw new LibraryException("code must have a valid uri");
      // A relative code Uri is resolved against the library Base before the file is created.
      return uri.IsAbsoluteUri ? 
        uri.Create(code.Text, timeoutSeconds) : 
        new Uri(storedLib.Base, uri).Create(code.Text, timeoutSeconds);
    }

    public static bool Create(this Uri uri, string text, int timeoutSeconds)
    {
      EnsureFileUri(uri);

      string path = uri.ToPath();
      
      // An existing file is never overwritten; the method returns false instead. The parent
      // directory chain is created as needed.
      if (!File.Exists(path))
      {
        string directory = Path.GetDirectoryName(path);
        if (!Directory.Exists(directory))
        {
          Directory.CreateDirectory(directory);
        }
        File.WriteAllText(path, text);
        return path.WaitPathExists(TimeSpan.FromSeconds(timeoutSeconds));
      }
      return false;
    }

    public static bool Move(this IStorageSiteMutableLibrary storedLib, Uri uri, Uri newUri, int timeoutSeconds)
    {
      if (uri == null)
        throw new ArgumentNullException("uri");
      if (newUri == null)
        throw new ArgumentNullException("newUri");

      uri = GetAbsoluteUri(storedLib, uri);
      newUri = GetAbsoluteUri(storedLib, newUri);

      EnsureFileUri(uri);
      EnsureFileUri(newUri);

      string path = uri.ToPath();
      string newPath = newUri.ToPath();

      // Directories are checked before files, and a directory move returns true without waiting.
      if (Directory.Exists(path))
      {
        Directory.Move(path, newPath);
        return true;
      }
      if (File.Exists(path))
      {
        File.Move(path, newPath);
        return (newPath).WaitPathExists(TimeSpan.FromSeconds(timeoutSeconds));
      }
      return false;
    }

     public static bool Remove(this IStorageSiteMutableLibrary storedLib, Uri uri, int timeoutSeconds)
    {
      if (uri == null)
        throw new ArgumentNullException("uri");

      uri = GetAbsoluteUri(storedLib, uri);

      EnsureFileUri(uri);

      string path = uri.ToPath();

      if (Directory.Exists(path))
      {
        // Deletes the directory with all its contents.
        Directory.Delete(path, true);
        return true;
      }
      if (File.Exists(path))
      {
        File.Delete(path);
        return path.WaitPathNotExists(TimeSpan.FromSeconds(timeoutSeconds));
      }
      return false;
    }

    private static void EnsureFileUri(this Uri uri)
    {
      // Relative URIs throw ArgumentException, and non-file URIs throw InvalidFileUriException.
      if (!uri.IsAbsoluteUri)
      {
        throw new ArgumentException("uri must be absolute uri");
      }
      if (!uri.IsFile)
      {
        throw new InvalidFileUriException(uri);
      }
    }

    private static Uri GetAbsoluteUri(ILibrary library, Uri uri)
    {
      if (!uri.IsAbsoluteUri)
        uri = new Uri(library.Base, uri);
      return uri;
    }
  }
}

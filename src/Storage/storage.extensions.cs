/*
 * String and Uri helpers for the storage code. They convert between OS paths and URIs, normalizing
 * separators per RhinoCode.TargetOS, and derive parent, base and relative URIs and endpoint titles
 * by slicing unescaped URI text. Further helpers poll, retry, write or delete on the file system,
 * check HTTP reachability, and look up an IStorage through RhinoCode.StorageSites. Several path
 * helpers index the first or last character and so need a non-empty string.
 */
using Rhino.Runtime.Code.Serialization;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;

namespace Rhino.Runtime.Code.Storage
{
  public static class StorageExtensions
  {
    public static string UriSeparator { get; } = "/";
    public static char UriSeparatorChar { get; } = '/';
    public static string FileSchemaPrefix { get; } = Uri.UriSchemeFile + ":";
    public static string FileUriPrefix { get; } = Uri.UriSchemeFile + Uri.SchemeDelimiter;
    public static string FileUriDrivePrefix { get; } = FileUriPrefix + "/";
    public static Uri EmptyFileUri { get; } = new Uri(FileUriDrivePrefix);
    /// <summary>
    /// An empty relative Uri. GetBaseUri(uri) uses it as its default starting point.
    /// </summary>
    public static Uri EmptyUri { get; } = new Uri("", UriKind.Relative);

    public static string ToNormPath(this string str)
    {
      // Null or whitespace input yields null. Otherwise CR and LF are trimmed from both ends and,
      // on Windows, '/' becomes '\'. For example, "C:/a/b\n" becomes "C:\a\b".
      if (string.IsNullOrWhiteSpace(str))
      {
        return null;
      }
      str = str.Trim('\r', '\n');
      return RhinoCode.TargetOS == TargetOS.Windows ? str.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar) : str;
    }

    public static string ToDirectoryPath(this string path)
    {
      // Appends '/' unless it is already the last character. An empty string throws
      // IndexOutOfRangeException.
      return path[path.Length - 1] != Path.AltDirectorySeparatorChar ? 
        path + Path.AltDirectorySeparatorChar : path;
    }

    public static string ToItemPath(this string path)
    {
      char last = path[path.Length - 1];
      // Removes one trailing separator of either kind.
      return (last == Path.AltDirectorySeparatorChar || last == Path.DirectorySeparatorChar) ?
        path.Substring(0, path.Length - 1) : path;
    }

    public static string ToRelativePath(this string path)
    {
      // Removes only a single leading '/'.
      return path[0] == Path.AltDirectorySeparatorChar ? path.Substring(1) : path;
    }

    public static bool IsValidUri(this string uri, string scheme = null)
    {
      return ToUri(uri, scheme) != null;
    }

    /// <summary>
    /// The Uri is parsed as absolute.
    /// </summary>
    public static Uri ToUri(this string str, string scheme = null)
    {
      return str.ToUri(UriKind.Absolute, scheme);
    }

    public static Uri ToUri(this string str, UriKind kind, string scheme = null)
    {
      try
      {
        // Returns null for blank input, for a parse failure caught below, or when a scheme is
        // given and does not match.
        if (string.IsNullOrWhiteSpace(str))
          return null;

        string path = str.ToNormPath();
        path = path.Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        if (path.StartsWith(Path.AltDirectorySeparatorChar.ToString()))
        {
          path = @"file://" + path;
        }
        Uri uri = new Uri(path, kind);

        return (!string.IsNullOrEmpty(scheme) && uri.Scheme != scheme) ? null : uri;
      }
      catch
      {
      }
      return null;
    }

    public static string ExpandPath(this string path)
    {
      if (path.StartsWith("~/", StringComparison.InvariantCulture))
      {
        path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), path.Substring(2));
      }
      // Rewrites "$NAME" as "%NAME%", so ExpandEnvironmentVariables expands both forms. For
      // example, "$HOME/x" becomes "%HOME%/x" before expansion.
      path = Regex.Replace(path, @"\$([a-zA-Z_]+[a-zA-Z0-9_]*)", "%$1%", RegexOptions.CultureInvariant);
      return Environment.ExpandEnvironmentVariables(path);
    }

    public static string ToPath(this Uri uri)
    {
      // Works on the unescaped text, so "%20" becomes a space in the resulting path.
      string rawUri = Uri.UnescapeDataString(uri.ToString());
      if (uri.IsAbsoluteUri && uri.IsFile)
      {
        return RhinoCode.TargetOS == TargetOS.Windows ?
          // fixes C: and file:///C drive convertion
          rawUri.Contains(FileUriDrivePrefix) ?
            (rawUri.Replace(FileUriDrivePrefix, string.Empty)).ToNormPath() :
            rawUri.Contains(FileSchemaPrefix) ?
              (rawUri.Replace(FileSchemaPrefix, string.Empty)).ToNormPath() :
              rawUri.ToNormPath()
          :
          (rawUri.Replace(FileUriPrefix, string.Empty)).ToNormPath();
      }
      return rawUri.ToNormPath();
    }

    public static Uri ToDirectoryUri(this Uri uri)
    {
      return new Uri(uri.ToString().ToDirectoryPath(), UriKind.RelativeOrAbsolute);
    }

    public static bool IsDirectoryUri(this Uri uri)
    {
      return uri.ToString().EndsWith(Path.AltDirectorySeparatorChar.ToString());
    }

    public static string ExpandPath(this Uri uri)
    {
      return uri.ToPath().ExpandPath();
    }

    public static Uri GetParentUri(this Uri uri)
    {
      string unescapedUri = Uri.UnescapeDataString(uri.ToString());
      // the Uri constructor for url's seems to always add the end slash in the 
      // node part of the uri... we are using a local Base uri for such cases.
      string host = string.Empty;
      // For absolute URIs, the scheme, authority and first '/' are set aside so that only the path
      // part is sliced.
      if (unescapedUri.Contains(Uri.SchemeDelimiter))
      {
        host = uri.Scheme + Uri.SchemeDelimiter + uri.Authority + UriSeparator;
        unescapedUri = unescapedUri.Substring(host.Length);
      }

      if (unescapedUri.Length > 0 && unescapedUri.EndsWith(UriSeparator))
      {
        unescapedUri = unescapedUri.Substring(0, unescapedUri.Length - 1);
      }
      int pathIndex = unescapedUri.LastIndexOf(UriSeparator);
      if (pathIndex > -1)
      {
        string path = unescapedUri.Substring(0, pathIndex+1);
        return new Uri(host + path, UriKind.RelativeOrAbsolute);
      }
      return new Uri(host, UriKind.RelativeOrAbsolute);
    }

    public static Uri GetBaseUri(this Uri uri)
    {
      return uri.GetBaseUri(EmptyUri);
    }

    public static Uri GetBaseUri(this Uri uri, Uri from)
    {
      string unescapedFrom = Uri.UnescapeDataString(from.ToString());
      if (!string.IsNullOrEmpty(unescapedFrom) && !unescapedFrom.EndsWith(UriSeparator))
      {
        unescapedFrom += UriSeparator;
      }

      string unescapedUri = Uri.UnescapeDataString(uri.ToString());
      if (unescapedUri.Equals(unescapedFrom) || !unescapedUri.StartsWith(unescapedFrom))
      {
        // this uri is not based off from!
        return EmptyUri;
      }

      int hostIndex = 0;
      unescapedUri = unescapedUri.Substring(unescapedFrom.Length);
      // the Uri constructor for url's seems to always add the end slash in the 
      // node part of the uri... we are using a local Base uri for such cases.
      if (unescapedUri.Contains(Uri.SchemeDelimiter))
      {
        unescapedFrom = uri.Scheme + Uri.SchemeDelimiter + uri.Authority + UriSeparator;
        hostIndex = unescapedFrom.Length;
      }

      int pathIndex = unescapedUri.IndexOf(UriSeparator);
      if (pathIndex > -1)
      {
        for (int i = hostIndex; i < unescapedUri.Length; i++)
        {
          char c = unescapedUri[i];
          unescapedFrom += c;
          // Copying stops after the first separator, but a separator at index 0 does not end the
          // segment.
          if (c == UriSeparatorChar && i > 0)
          {
            break;
          }
        }
        return new Uri(unescapedFrom, UriKind.RelativeOrAbsolute);
      }
      return from;
    }

    public static Uri GetRelativeUri(this Uri uri, Uri from)
    {
      // MakeRelativeUri on uri gives from relative to uri, unescaped.
      return new Uri(Uri.UnescapeDataString(uri.MakeRelativeUri(from).ToString()), UriKind.Relative);
    }

    public static int CompareTo(this Uri uri, Uri other)
    {
      // Compares only the directory parts of the two URI strings. A null other sorts first, and a
      // null or empty directory sorts before any other value.
      if (other == null)
        return 1;

      string uriPath = Path.GetDirectoryName(uri.ToString());
      string otherPath = Path.GetDirectoryName(other.ToString());
      if (uriPath == null)
      {
        return (otherPath == null) ? 0 : -1;
      }

      if (uriPath == string.Empty)
      {
        return (otherPath == string.Empty) ? 0 : -1;
      }

      return uriPath.CompareTo(otherPath);
    }

    public static string GetEndpointTitle(this Uri uri)
    {
      // if its not an absolute path we need to make it absolute
      // since last segment might not be the file/directory we are looking for
      // the Base uri is independent of OS and Code Type so will never be incorrect
      if (!uri.IsAbsoluteUri)
      {
        uri = new Uri(RhinoCode.Base, uri.ToString());
      }
      return Uri.UnescapeDataString(uri.Segments.Last());
    }

    public static string GetEndpointExt(this Uri uri)
    {
      string title = GetEndpointTitle(uri);
      // Uses the last dot. For example, "b.tar.gz" gives ".gz" here and "b.tar" from
      // GetEndpointTitleNoExt. With no dot, the result is empty.
      int lastDot = title.LastIndexOf('.');
      if (lastDot > -1)
      {
        return title.Substring(lastDot);
      }
      return string.Empty;
    }

       
    public static string GetEndpointTitleNoExt(this Uri uri)
    {
      string title = GetEndpointTitle(uri);
      int lastDot = title.LastIndexOf('.');
      if (lastDot > -1)
      {
        return title.Substring(0, lastDot);
      }
      return title;
    }

    public static string GetEndpointTitleNoSeparator(this Uri uri)
    {
      return GetEndpointTitle(uri).Replace(UriSeparator, "");
    }

    public static int UriLength(this Uri uri)
    {
      return uri.ToString().Length;
    }

    public static bool TryEquals(Uri uri, Uri other)
    {
      // True when both are null. Otherwise both must be non-null and equal.
      return uri == null ? other == null : other != null && uri.Equals(other);
    }

    public static bool Exists(this string path)
    {
      return File.Exists(path) || Directory.Exists(path);
    }

    public static bool Exists(this Uri uri)
    {
      return uri.ToPath().Exists();
    }

    public static string EnsureDirectory(this Uri uri)
    {
      // Uses the LocalPath of the Uri, not ToPath.
      return uri.LocalPath.EnsureDirectory();
    }

    public static string EnsureDirectory(this string path)
    {
      if (!Directory.Exists(path))
      {
        Directory.CreateDirectory(path);
      }
      return path;
    }

    public static void DeleteContents(this string path, bool recursive)
    {
      // Only the entries inside path are deleted, not path itself. Any entry that fails to delete,
      // such as a non-empty subdirectory when recursive is false, is skipped silently.
      foreach (string item in Directory.EnumerateFileSystemEntries(path))
      {
        try
        {
          if ((File.GetAttributes(item) & FileAttributes.Directory) == FileAttributes.Directory)
          {
            Directory.Delete(item, recursive);
          }
          else
          {
            File.Delete(item);
          }
        }
        catch
        {
          // ignore
        }
      }
    }

    public static bool WaitPathExists(this string path, TimeSpan timeout)
    {
      // Polls every 10 ms until the path exists or the deadline passes. A zero timeout still
      // checks once.
      DateTimeOffset wait = DateTimeOffset.UtcNow + timeout;
      do
      {
        if (path.Exists()) return true;
        if (DateTimeOffset.UtcNow >= wait) return false;
          Thread.Sleep(10);
      }
      while (true);
    }

    public static bool WaitPathExists(this Uri uri, TimeSpan timeout)
    {
      return uri.ToPath().WaitPathExists(timeout);
    }

    public static bool WaitPathNotExists(this string path, TimeSpan timeout)
    {
      DateTimeOffset wait = DateTimeOffset.UtcNow + timeout;
      do
      {
        if (!path.Exists()) return true;
        if (DateTimeOffset.UtcNow >= wait) return false;
        Thread.Sleep(10);
      }
      while (true);
    }

    public static bool WaitPathNotExists(this Uri uri, TimeSpan timeout)
    {
      return uri.ToPath().WaitPathNotExists(timeout);
    }

    public static void WriteFile(this string path, byte[] bytes)
    {
      // need to retry for a few times to ensure that 
      // not too many requests compete for access at once
      const int writeRetries = 5;
      // Makes up to 5 attempts, 200 ms apart. The exception from the fifth attempt is rethrown.
      for (int i = 0; i < writeRetries; i++)
      {
        try
        {
          File.WriteAllBytes(path, bytes);
          break;
        }
        catch
        {
          if (i == 4)
          {
            throw;
          }
          Thread.Sleep(200);
        }
      }
    }

    /// <summary>
    /// Checks if a given URI can be connected to
    /// </summary>
    /// <param name="uri">Uri to check</param>
    /// <param name="timeout">Specified timeout for the uri to be reachable</param>
    /// <returns>True if uri can be reached</returns>
    public static bool IsReachable(this Uri uri, TimeSpan timeout)
    {
      if (uri == null)
      {
        return false;
      }

      try
      {
        var request = (HttpWebRequest)WebRequest.Create(uri);
        // A timeout longer than int.MaxValue milliseconds makes Convert.ToInt32 throw
        // OverflowException.
        request.Timeout = Convert.ToInt32(timeout.TotalMilliseconds);

        request.Method = "HEAD";
        using (var response = (HttpWebResponse)request.GetResponse())
        {
          // Only a 200 status counts as reachable. Error statuses and timeouts surface as
          // WebException and give false. A scheme that does not yield an HttpWebRequest fails the
          // cast with InvalidCastException, which is not caught.
          return response.StatusCode == HttpStatusCode.OK;
        }
      }
      catch (WebException)
      {
        return false;
      }
    }

    /// <summary>
    /// Reads IStorage given Uri
    /// </summary>
    /// <param name="uri"></param>
    /// <returns>IStorage object containing the content</returns>
    public static IStorage GetStorage(this Uri uri)
    {
      if (uri == null)
      {
        throw new ArgumentNullException("uri");
      }

      // A null result from the site registry becomes a StorageException.
      var storage = RhinoCode.StorageSites.CreateStorage(uri);
      if (storage != null)
        return storage;

      throw new StorageException(string.Format("Failed to read {0}", uri));
    }

    public static bool TryGetStorage(this Uri uri, out IStorage storage)
    {
      try
      {
        storage = uri.GetStorage();
        return true;
      }
      catch
      {
        storage = null;
      }
      return false;
    }

    public static void PurgeFiles(this string path, TimeSpan olderThan)
    {
      if (!Directory.Exists(path))
        return;
      var olderThanDate = DateTime.UtcNow - olderThan;
      // Only top-level files are checked, using their UTC last-write time. Each failure is logged
      // and the loop continues. A missing directory is a no-op.
      foreach (var file in Directory.GetFiles(path).ToArray())
      {
        try
        {
          if (File.GetLastWriteTime(file).ToUniversalTime() <= olderThanDate)
            File.Delete(file);
        }
        catch (Exception ex)
        {
          RhinoCode.Logger.Error($"Error purging {file} | {ex}");
        }
      }
    }

    public static bool TryDeleteFile(this string path)
    {
      // Returns false when the file is missing or deletion fails. A failure is logged.
      if (File.Exists(path))
      {
        try
        {
          File.Delete(path);
          return true;
        }
        catch
        {
          RhinoCode.Logger.Error("Error deleting "+path);
        }
      }
      return false;
    }
  }
}

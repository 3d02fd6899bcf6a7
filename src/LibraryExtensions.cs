/*
 * Extension helpers for libraries and library paths. One builds a combined signature from a
 * sequence of libraries. The others convert a path's uri to a form relative to a library's Base
 * uri, or back to an absolute form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Compression;

using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;

using System.Text;

namespace Rhino.Runtime.Code
{
  public static class LibraryExtensions
  {
    /// <summary>
    /// Joins each library's Signature in the order they are enumerated, then passes the single
    /// string to StorageCharData.ComputeSignature. A change in order or content changes the input.
    /// </summary>
    public static string ComputeSignature(this IEnumerable<ILibrary> libraries)
    {
      var data = new StringBuilder();

      foreach (var library in libraries)
        data.Append(library.Signature);

      return StorageCharData.ComputeSignature(data.ToString());
    }

    public static bool TryToRelative(this ILibraryPath path, ILibrary library, out Uri relativeUri)
    {
      relativeUri = null;

      var uri = path.Uri;

      // A relative uri, or an absolute uri outside the library's base, returns false and leaves
      // relativeUri null.
      if (uri.IsAbsoluteUri && library.Base.IsBaseOf(uri))
      {
        relativeUri = library.Base.GetRelativeUri(uri);

        return true;
      }

      return false;
    }

    public static bool TryToAbsolute(this ILibraryPath path, ILibrary library, out Uri absoluteUri)
    {
      absoluteUri = null;

      var uri = path.Uri;

      if (!uri.IsAbsoluteUri)
      {
        absoluteUri = new Uri(library.Base, uri);

        return true;
      }

      return false;
    }
  }
}

/*
 * Orders library paths by the title of each uri's endpoint. When two titles share a first
 * character, the shorter one sorts first and the rest of the text is ignored. For example, "a"
 * comes before "abc", and "ab" and "az" compare equal.
 */
using System;
using System.Collections.Generic;

using Rhino.Runtime.Code.Storage;


namespace Rhino.Runtime.Code
{
  public class LibraryPathSorterByUriEndpoint : IComparer<ILibraryPath>
  {
    public int Compare(ILibraryPath x, ILibraryPath y)
    {
      var xTitle = x.Uri.GetEndpointTitle();
      var yTitle = y.Uri.GetEndpointTitle();

      if (xTitle[0] == yTitle[0])
        return xTitle.Length.CompareTo(yTitle.Length);
      else
        return xTitle.CompareTo(yTitle);
    }
  }
}

/*
 * Writable counterpart of the plain stored library. The public add, move and remove members each
 * forward one-to-one to the protected AddCode, AddCodes, MoveEntry and RemoveEntry of the base,
 * and IsReadOnly mirrors the site's read-only flag. Constructors pass their arguments to the base
 * unchanged.
 */
using System;
using System.Collections.Generic;

using Rhino.Runtime.Code.Languages;

namespace Rhino.Runtime.Code.Storage
{
  public abstract class StoredMutableLibrary<TShelf, TPath, TCode>: StoredLibrary<TShelf, TPath, TCode>, IStorageSiteMutableLibrary
    where TShelf: LibraryShelf<TPath, TCode>
    where TPath: class, ILibraryPath
    where TCode: class, ICode
  {
    protected StoredMutableLibrary(Uri baseUri)
      : base(baseUri)
    {
    }

    protected StoredMutableLibrary(Uri baseUri, LanguageSpec languageSpec)
      : base(baseUri, languageSpec)
    {
    }

    protected StoredMutableLibrary(IStorageSite site, Uri baseUri)
      : base(site, baseUri)
    {
    }

    protected StoredMutableLibrary(IStorageSite site, Uri baseUri, LanguageSpec languageSpec)
      : base(site, baseUri, languageSpec)
    {
    }

    public bool IsReadOnly => IsSiteReadOnly;

    /// <summary>
    /// The new modifier hides an inherited Add of the same signature, so callers holding a
    /// base-typed reference reach that member instead of this one.
    /// </summary>
    public new bool Add(ICode code)
    {
      return AddCode(code);
    }

    public new bool Add(IEnumerable<ICode> codes)
    {
      return AddCodes(codes);
    }

    public bool Move(Uri uri, Uri newUri)
    {
      return MoveEntry(uri, newUri);
    }

    public bool Remove(Uri uri)
    {
      return RemoveEntry(uri);
    }
  }
}

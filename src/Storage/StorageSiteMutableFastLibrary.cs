/*
 * Makes the fast, expandable library writable. Its public add, move and remove operations forward
 * straight to the protected AddCode, AddCodes, MoveEntry and RemoveEntry members of the base.
 * Read-only status comes from the site rather than being stored here.
 */
using System;
using System.Collections.Generic;

using Rhino.Runtime.Code.Languages;

namespace Rhino.Runtime.Code.Storage
{
  public abstract class StorageSiteMutableFastLibrary<TShelf, TPath, TCode>: StoredFastLibrary<TShelf, TPath, TCode>, IStorageSiteMutableLibrary
    where TShelf: LibraryShelf<TPath, TCode>
    where TPath: class, ILibraryPath
    where TCode: class, ICode
  {
    protected StorageSiteMutableFastLibrary(Uri baseUri)
      : base(baseUri)
    {
    }

    protected StorageSiteMutableFastLibrary(Uri baseUri, LanguageSpec languageSpec)
      : base(baseUri, languageSpec)
    {
    }

    protected StorageSiteMutableFastLibrary(IStorageSite site, Uri baseUri)
      : base(site, baseUri)
    {
    }

    protected StorageSiteMutableFastLibrary(IStorageSite site, Uri baseUri, LanguageSpec languageSpec)
      : base(site, baseUri, languageSpec)
    {
    }

    public bool IsReadOnly => IsSiteReadOnly;

    /// <summary>
    /// Declared with new, so this public overload hides any inherited Add with the same signature.
    /// The result is whatever AddCode reports.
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

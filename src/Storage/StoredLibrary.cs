/*
 * Abstract library base that binds to a storage site through the site's plain Query lookup rather
 * than the fast variant. Its constructors forward to the shared base unchanged, so all storage
 * behavior lives there and only the way the site is found differs.
 */
using System;

using Rhino.Runtime.Code.Languages;

namespace Rhino.Runtime.Code.Storage
{
  public abstract class StoredLibrary<TShelf, TPath, TCode>: StoredSiteLibrary<TShelf, TPath, TCode, IStorageSiteLibrary>
    where TShelf: LibraryShelf<TPath, TCode>
    where TPath: class, ILibraryPath
    where TCode: class, ICode
  {
    protected StoredLibrary(Uri baseUri)
      : base(baseUri)
    {
    }

    protected StoredLibrary(Uri baseUri, LanguageSpec languageSpec)
      : base(baseUri, languageSpec)
    {
    }

    protected StoredLibrary(IStorageSite site, Uri baseUri)
      : base(site, baseUri)
    {
    }

    protected StoredLibrary(IStorageSite site, Uri baseUri, LanguageSpec languageSpec)
      : base(site, baseUri, languageSpec)
    {
    }

    /// <summary>
    /// Invoked by the base to resolve the site for this base address and language spec.
    /// </summary>
    protected override IStorageSiteLibrary QuerySite(IStorageSite site, Uri baseUri, LanguageSpec languageSpec)
    {
      return site.Query(baseUri, languageSpec);
    }
  }
}

/*
 * Abstract library base whose site is found with the site's QueryFast lookup, and which adds
 * expand and reduce operations on library paths. Each constructor only passes its arguments to the
 * shared base. Every expand, reduce or is-expanded call is forwarded unchanged to the m_library
 * instance held there.
 */
using System;

using Rhino.Runtime.Code.Languages;

namespace Rhino.Runtime.Code.Storage
{
  public abstract class StoredFastLibrary<TShelf, TPath, TCode>: StoredSiteLibrary<TShelf, TPath, TCode, IStorageSiteFastLibrary>, IStorageSiteFastLibrary
    where TShelf: LibraryShelf<TPath, TCode>
    where TPath: class, ILibraryPath
    where TCode: class, ICode
  {
    protected StoredFastLibrary(Uri baseUri)
      : base(baseUri)
    {
    }

    protected StoredFastLibrary(Uri baseUri, LanguageSpec languageSpec)
      : base(baseUri, languageSpec)
    {
    }

    protected StoredFastLibrary(IStorageSite site, Uri baseUri)
      : base(site, baseUri)
    {
    }

    protected StoredFastLibrary(IStorageSite site, Uri baseUri, LanguageSpec languageSpec)
      : base(site, baseUri, languageSpec)
    {
    }

    public bool IsExpanded(ILibraryPath path)
    {
      return m_library.IsExpanded(path);
    }

    public void Expand(ILibraryPath path)
    {
      m_library.Expand(path);
    }

    public void Expand(ILibraryPath path, ILibraryFilter filter)
    {
      m_library.Expand(path, filter);
    }

    public void Reduce(ILibraryPath path)
    {
      m_library.Reduce(path);
    }

    /// <summary>
    /// Called by the base with the site, base address and language spec. It must return an
    /// IStorageSiteFastLibrary, the site type this class hands to its base, which is why QueryFast
    /// is used rather than Query.
    /// </summary>
    protected override IStorageSiteFastLibrary QuerySite(IStorageSite site, Uri baseUri, LanguageSpec languageSpec)
    {
      return site.QueryFast(baseUri, languageSpec);
    }
  }
}

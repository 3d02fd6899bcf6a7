/*
 * Keeps storage sites keyed by their identity and answers queries about them. Each filter method
 * builds a new registry from the subset of sites that pass, leaving this one unchanged. URI-based
 * helpers pick the first site from OfUri, whose matches are ordered by base length, and forward
 * the load, query or existence check to that site.
 */
using System;
using System.Linq;
using Rhino.Runtime.Code.Registry;

namespace Rhino.Runtime.Code.Storage
{
  public sealed class StorageSiteRegistry : SimpleRegistry<IStorageSite, StorageSiteIdentity, StorageSiteSpec, StorageSiteRegistry>
  {
    /// <summary>
    /// Pairs a site with the length of the base URI it matched under, so matches can be ranked.
    /// </summary>
    private readonly struct SiteMatch
    {
      public readonly int Length;
      public readonly IStorageSite Site;

      /// <summary>
      /// Default value: Length 0 and a null Site, used for sites that do not contain the URI.
      /// </summary>
      public static SiteMatch Empty { get; } = default;

      public SiteMatch(Uri baseUri, IStorageSite site)
      {
        Length = baseUri.UriLength();
        Site = site;
      }
    }

    /// <summary>
    ///   Creates a new empty <see cref="StorageSiteRegistry" />
    /// </summary>
    public StorageSiteRegistry()
    {
    }

    private StorageSiteRegistry(System.Collections.Generic.IDictionary<StorageSiteIdentity, IStorageSite> registry)
      : base(registry)
    {
    }

    /// <summary>
    /// A second registration under an existing id is ignored when the site has the same runtime
    /// type as the one stored, and throws AlreadyRegisteredException otherwise; only new ids are
    /// logged and raise OnRegistered.
    /// </summary>
    public override void Register(IStorageSite storageSite)
    {
      if (m_registry.TryGetValue(storageSite.Id, out var registered))
      {
        if (storageSite.GetType() != registered.GetType())
          throw new AlreadyRegisteredException($"Storage Site with id {storageSite.Id} is already registered");
      }
      else
      {
        m_registry[storageSite.Id] = storageSite;
        RhinoCode.Logger.Info($"Storage Site Registered: {storageSite.Id}");

        OnRegistered(storageSite);
      }
    }

    public override StorageSiteRegistry WherePasses(StorageSiteSpec siteSpec)
    {
      if (siteSpec is null) throw new ArgumentNullException(nameof(siteSpec));
      return new StorageSiteRegistry(m_registry.Values.Where(s => siteSpec.Matches(s.Id)).ToDictionary(s => s.Id));
    }

    public override StorageSiteRegistry Where(Func<IStorageSite, bool> filter)
    {
      if (filter is null) throw new ArgumentNullException(nameof(filter));
      return new StorageSiteRegistry(m_registry.Values.Where(s => filter(s)).ToDictionary(s => s.Id));
    }

    public override StorageSiteRegistry OfType<T>()
    {
      return new StorageSiteRegistry(m_registry.Values.Where(s => s is T).ToDictionary(s => s.Id));
    }

    public StorageSiteRegistry OfUri(Uri uri)
    {
      return new StorageSiteRegistry(
        m_registry.Values.Select(s => s.IsBaseOf(uri, out var baseUri) ? new SiteMatch(baseUri, s) : SiteMatch.Empty)
              .OrderByDescending(t => t.Length)
              .Select(t => t.Site)
              .OfType<IStorageSite>()
              .ToDictionary(s => s.Id));
    }

    public StorageSiteRegistry OfFileScheme()
    {
      return new StorageSiteRegistry(m_registry.Values.Where(s => s.Schemes.Contains(Uri.UriSchemeFile))
                                               .ToDictionary(s => s.Id));
    }

    public StorageSiteRegistry WhereCanOpen<T>()
    {
      return new StorageSiteRegistry(m_registry.Values.Where(s => s.CanOpen<T>()).ToDictionary(s => s.Id));
    }

    public StorageSiteRegistry WhereWritable()
    {
      return new StorageSiteRegistry(m_registry.Values.Where(s => !s.IsReadOnly).ToDictionary(s => s.Id));
    }

    /// <summary>
    /// Takes the first file-scheme site that can open T, or null when none does.
    /// </summary>
    public IStorageSite LocalSite<T>() => OfFileScheme().WhereCanOpen<T>().FirstOrDefault();
    
    public IStorage CreateStorage(Uri uri)
    {
      var site = OfUri(uri).FirstOrDefault();
      if (site is not null)
      {
        var storage = site.Load(uri);
        if (storage is not null)
          return storage;
      }
      return null;
    }

    /// <summary>
    /// Any exception from locating or loading is swallowed and reported as false with a null
    /// storage.
    /// </summary>
    public bool TryCreateStorage(Uri uri, out IStorage storage)
    {
      try
      {
        storage = CreateStorage(uri);
        return storage is not null;
      }
      catch
      {
        storage = null;
        return false;
      }
    }


    /// <summary>
    /// Returns true whenever a site contains the URI, even if Query itself returns null.
    /// </summary>
    public bool TryQuerySites(Uri uri, Languages.LanguageSpec languageSpec, out IStorageSiteLibrary library)
    {
      library = null;
      var site = OfUri(uri).FirstOrDefault();
      if (site is not null)
      {
        library = site.Query(uri, languageSpec);
        return true;
      }
      return false;
    }

    public bool TryQuerySites(Uri uri, Languages.LanguageSpec languageSpec, out IStorageSiteFastLibrary library)
    {
      library = null;
      var site = OfUri(uri).FirstOrDefault();
      if (site is not null)
      {
        library = site.QueryFast(uri, languageSpec);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Code without a URI counts as not existing.
    /// </summary>
    public bool Exists(ICode code)
    {
      var uri = code.Uri;
      return uri is not null && Exists(uri);
    }

    public bool Exists(Uri uri)
    {
      var site = OfUri(uri).FirstOrDefault();
      return site is not null && site.Exists(uri);
    }
  }
}

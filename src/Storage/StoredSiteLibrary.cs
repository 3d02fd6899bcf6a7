using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Storage
{
  /// <summary>
  ///   Provides a base class for implementing <see cref="IStorageSiteLibrary" />
  /// </summary>
  /// <typeparam name="TShelf"> The type of shelf that this library stores </typeparam>
  /// <typeparam name="TPath"> The storage path for <see cref="IStoredLibrary"/> </typeparam>
  /// <typeparam name="TCode"> The type of <see cref="ICode" /> that resides in <typeparamref name="TShelf" /> </typeparam>
  /// <typeparam name="TStorageSiteLibrary"> The type of library that this <see cref="IStorageSiteLibrary" /> is attached to </typeparam>
  public abstract class StoredSiteLibrary<TShelf, TPath, TCode, TStorageSiteLibrary> :
    IStorageSiteLibrary, IEquatable<ILibrary>
    where TShelf : LibraryShelf<TPath, TCode>
    where TPath : class, ILibraryPath
    where TCode : class, ICode
    where TStorageSiteLibrary : IStorageSiteLibrary
  {
    protected readonly IStorageSite m_site;
    protected readonly TStorageSiteLibrary m_library;

    #region Path

    public abstract IEnumerable<TPath> GetPaths();
    IEnumerable<ILibraryPath> ILibrary.GetPaths() => GetPaths();

    #endregion


    #region Code

    public abstract IEnumerable<TCode> GetCodes();
    public abstract IEnumerable<TCode> GetCodes(TPath path);

    IEnumerable<ICode> ILibrary.GetCodes() => GetCodes();

    IEnumerable<ICode> ILibrary.GetCodes(ILibraryPath path)
    {
      if (path is TPath p) return GetCodes(p);
      throw new ArgumentTypeException(nameof(path), typeof(TPath));
    }

    #endregion


    #region Shelf

    public abstract TShelf Traverse();
    public abstract TShelf Traverse(TPath path);

    ILibraryShelf ILibrary.Traverse() => Traverse();

    ILibraryShelf ILibrary.Traverse(ILibraryPath path)
    {
      if (path is TPath p) return Traverse(p);
      throw new ArgumentTypeException(nameof(path), typeof(TPath));
    }


    #endregion


    #region Book

    public virtual bool ContainsCode(ICode code)
    {
      return m_library.ContainsCode(code);
    }

    public virtual bool ContainsCode(Guid id)
    {
      return m_library.ContainsCode(id);
    }

    public abstract TCode FindCode(ICode code);
    public abstract TCode FindCode(Guid id);

    ICode ILibrary.FindCode(ICode code) => FindCode(code);
    ICode ILibrary.FindCode(Guid id) => FindCode(id);

    #endregion

    /// <summary>
    ///   Creates a new <see cref="StoredSiteLibrary{TShelf,TPath, Code,TStorageSiteLibrary}" />
    /// </summary>
    /// <param name="baseUri"> a <see cref="Uri" /> of the library base </param>
    protected StoredSiteLibrary(Uri baseUri)
      : this(baseUri, LanguageSpec.Any)
    {
    }

    /// <summary>
    ///   Creates a new <see cref="StoredSiteLibrary{TShelf,TPath, Code,TStorageSiteLibrary}" />
    /// </summary>
    /// <param name="baseUri"> a <see cref="Uri" /> of the library base </param>
    /// <param name="languageSpec"> a <see cref="LanguageSpec" /> used to filter the languages that this library will operate on </param>
    protected StoredSiteLibrary(Uri baseUri, LanguageSpec languageSpec)
    {
      var site = RhinoCode.StorageSites.OfUri(baseUri).FirstOrDefault();
      if (site is not null)
        {
          m_site = site;
          m_library = QuerySite(site, baseUri, languageSpec);
          m_library.Changed += _ => OnLibraryChanged();
        }
      else
        {
          throw new StorageSiteException($"Error querying library from {baseUri}", baseUri);
        }

      Base = baseUri.ToDirectoryUri();

      LanguageSpec = languageSpec;
    }

    /// <summary>
    ///   Creates a new <see cref="StoredSiteLibrary{TShelf,TPath, Code,TStorageSiteLibrary}" />
    /// </summary>
    /// <param name="site"> a <see cref="IStorageSite" /> used to query libraries </param>
    /// <param name="baseUri"> a <see cref="Uri" /> of the library base </param>
    protected StoredSiteLibrary(IStorageSite site, Uri baseUri)
      : this(site, baseUri, LanguageSpec.Any)
    {
    }

    /// <summary>
    ///   Creates a new <see cref="StoredSiteLibrary{TShelf,TPath, Code,TStorageSiteLibrary}" />
    /// </summary>
    /// <param name="site"> a <see cref="IStorageSite" /> used to query libraries </param>
    /// <param name="baseUri"> a <see cref="Uri" /> of the library base </param>
    /// <param name="languageSpec"> a <see cref="LanguageSpec" /> used to filter the languages that this library will operate on </param>
    protected StoredSiteLibrary(IStorageSite site, Uri baseUri, LanguageSpec languageSpec)
    {
      m_site = site;
      m_library = QuerySite(site, baseUri, languageSpec);
      m_library.Changed += _ => OnLibraryChanged();

      Base = baseUri;
      LanguageSpec = languageSpec;
    }

    public virtual bool EnumerateHidden
    {
      get => m_library.EnumerateHidden;
      set => m_library.EnumerateHidden = value;
    }

    #region LibraryHeader

    private Uri _base = RhinoCode.Base;

    /// <summary>
    ///   Gets and sets the base uri of the library
    /// </summary>
    public Uri Base
    {
      get => _base;
      protected set => _base = value is null ? RhinoCode.Base : value.ToDirectoryUri();
    }

    public LanguageSpec LanguageSpec { get; protected set; }

    #endregion

    public virtual bool Events { get => m_library.Events; set => m_library.Events = value; }
    public virtual LibraryEventFilter EventsFilter { get => m_library.EventsFilter; set => m_library.EventsFilter = value; }
    public event LibraryEventHandler Changed;
    public virtual string Signature => m_library.Signature;

    protected bool IsSiteReadOnly => m_site.IsReadOnly;


    /// <summary>
    ///   Adds a <see cref="IStorage" /> entry for <paramref name="code" />
    /// </summary>
    protected bool AddCode(ICode code)
    {
      if (code.Uri is null)
        throw new LibraryException("Code does not have valid url");

      if (m_library.Base.IsBaseOf(code.Uri))
        {
          var storage = m_site.Store(code.Uri);
          if (storage is not null)
            {
              storage.Store(new StorageCharData(code.Text));
              return true;
            }
        }

      return false;
    }

    /// <summary>
    ///   Adds a <see cref="IStorage" /> for each of the <paramref name="codes" />
    /// </summary>
    protected bool AddCodes(IEnumerable<ICode> codes)
    {
      foreach (var code in codes)
        if (!AddCode(code))
          return false;

      return true;
    }

    /// <summary>
    ///   Moves the storage item at <paramref name="uri" /> to <paramref name="newUri" />
    /// </summary>
    protected bool MoveEntry(Uri uri, Uri newUri)
    {
      if (m_library.Base.IsBaseOf(uri) && m_library.Base.IsBaseOf(newUri))
        return m_site.Move(uri, newUri);

      return false;
    }

    /// <summary>
    ///   Removes the storage item at <paramref name="uri" />
    /// </summary>
    protected bool RemoveEntry(Uri uri)
    {
      return m_library.Base.IsBaseOf(uri) && m_site.Delete(uri);
    }


    public bool Equals(ILibrary other) => m_library.Equals(other);

    public override bool Equals(object obj) => Equals(obj as ILibrary);
    public override int GetHashCode() => m_library.GetHashCode();

    protected virtual void OnLibraryChanged()
    {
      if (Events)
        Changed?.Invoke(this);
    }

    public virtual void Read(IReader reader) => m_library?.Read(reader);
    public virtual void Write(IWriter writer) => m_library?.Write(writer);
    
    protected abstract TStorageSiteLibrary QuerySite(IStorageSite site, Uri baseUri, LanguageSpec languageSpec);
  }
}

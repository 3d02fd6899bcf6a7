/*
 * Base class for a storage site that serves the concrete TStorage type. Subclasses implement the
 * per-scheme operations. The explicit IStorageSite.Load and Store forward to the typed versions,
 * so callers of the interface receive IStorage.
 */
using System;
using Rhino.Runtime.Code.Languages;

namespace Rhino.Runtime.Code.Storage
{
  public abstract class StorageSite<TStorage> : IStorageSite where TStorage : IStorage
  {
    public StorageSite(string[] schemes)
    {
      // The constructor rejects a null or empty scheme array and keeps the array it was given.
      if (schemes == null)
        throw new ArgumentNullException("schemes");
      if (schemes.Length == 0)
        throw new ArgumentException("At least one scheme is required");

      Schemes = schemes;
    }


    /// <inheritdoc />
    public string[] Schemes { get; }

    /// <inheritdoc />
    public abstract StorageSiteIdentity Id { get; }


    /// <inheritdoc />
    public abstract bool IsReadOnly { get; }

    /// <inheritdoc />
    public abstract bool Exists(Uri uri);

    /// <inheritdoc />
    public abstract TStorage Load(Uri uri);

    /// <inheritdoc />
    public abstract TStorage Store(Uri uri);

    /// <inheritdoc />
    IStorage IStorageSite.Load(Uri uri)
    {
      // Valid because TStorage is constrained to IStorage.
      return Load(uri);
    }

    /// <inheritdoc />
    IStorage IStorageSite.Store(Uri uri)
    {
      return Store(uri);
    }

    /// <inheritdoc />
    public abstract bool Move(Uri uri, Uri newUri);

    /// <inheritdoc />
    public abstract bool Delete(Uri uri);

    /// <inheritdoc />
    public abstract IStorageSiteLibrary Query(Uri uri, LanguageSpec languageSpec);

    /// <inheritdoc />
    public abstract IStorageSiteFastLibrary QueryFast(Uri uri, LanguageSpec languageSpec);

    /// <inheritdoc />
    public abstract bool IsBaseOf(Uri uri, out Uri baseUri);

    /// <inheritdoc />
    public abstract bool CanOpen<TParent>();

    /// <inheritdoc />
    public abstract IStorageSiteContext Open<TControl>(TControl parent, StorageSiteTheme theme);

  }
}

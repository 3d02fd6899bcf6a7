/*
 * Declares a storage site serving certain Uri schemes. It tests whether a Uri falls under it and
 * hands out the base Uri, and it loads, stores, moves and deletes storages by Uri. Query and
 * QueryFast return library views of a location for a LanguageSpec. Open creates a disposable
 * context for prompt-driven loading and saving under a parent, whose type can be tested with
 * CanOpen. Library views can list hidden entries, and the mutable form adds codes and moves or
 * removes Uris.
 */
using Rhino.Runtime.Code.Languages;
using System;
using System.Collections.Generic;

namespace Rhino.Runtime.Code.Storage
{
    public interface IStorageSite
    {
        StorageSiteIdentity Id { get; }
        string[] Schemes { get; }
        bool IsReadOnly { get; }
        bool IsBaseOf(Uri uri, out Uri baseUri);
        bool Exists(Uri uri);
        IStorage Load(Uri uri);
        IStorage Store(Uri uri);
        bool Move(Uri uri, Uri newUri);
        bool Delete(Uri uri);
        IStorageSiteLibrary Query(Uri uri, LanguageSpec languageSpec);
        IStorageSiteFastLibrary QueryFast(Uri uri, LanguageSpec languageSpec);
        bool CanOpen<TParent>();
        IStorageSiteContext Open<TParent>(TParent parent, StorageSiteTheme theme);
    }

    public interface IStorageSiteContext : IDisposable
    {
        /// <summary>
        /// Each prompt operation comes with no filter, one filter or a sequence of filters.
        /// </summary>
        IStorage Load(string prompt);
        IStorage Load(IStorageFilter filter, string prompt);
        IStorage Load(IEnumerable<IStorageFilter> filters, string prompt);
        IEnumerable<IStorage> LoadMany(string prompt);
        IEnumerable<IStorage> LoadMany(IStorageFilter filter, string prompt);
        IEnumerable<IStorage> LoadMany(IEnumerable<IStorageFilter> filters, string prompt);
        IStorage Store(string prompt, string title);
        IStorage Store(IStorageFilter filter, string prompt, string title);
        IStorage Store(IEnumerable<IStorageFilter> filters, string prompt, string title);
        Uri GetPath(string prompt);
    }

    public interface IStorageSiteLibrary : ILibrary
    {
        bool EnumerateHidden { get; set; }
    }

    public interface IStorageSiteFastLibrary : IStorageSiteLibrary, IFastLibrary { }

    public interface IStorageSiteMutableLibrary : IStorageSiteLibrary
    {
        bool IsReadOnly { get; }
        bool Add(ICode code);
        bool Add(IEnumerable<ICode> codes);
        bool Move(Uri uri, Uri newUri);
        bool Remove(Uri uri);
    }
}

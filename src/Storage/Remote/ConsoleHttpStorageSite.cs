/*
 * A read-only HTTP storage site that uses no UI context. Load returns an HttpStorage from a cache
 * shared by every instance and creates one only on a miss. Store returns null, and Move and Delete
 * return false. Query and QueryFast wrap the single requested entry in a library rooted at the
 * URI's containing directory.
 */
using System;
using System.Collections.Generic;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Platform;

namespace Rhino.Runtime.Code.Storage.Remote
{
    public sealed class ConsoleHttpStorageSite : HttpStorageSite
    {
        public override StorageSiteIdentity Id { get; } = new StorageSiteIdentity("Web", "teltera.console.http");
        public override bool IsReadOnly { get; } = true;

        public ConsoleHttpStorageSite(Host host) : base(host)
        {
        }

        public override HttpStorage Load(Uri uri)
        {

            // A hit returns the cached storage even if another site instance with a different Host
            // created it.
            if (_cache.TryGetValue(uri, out var storage))
            {
                return storage;
            }
            try
            {
                // The storage is cached only after its constructor succeeds, so a rejected URI,
                // such as a non-HTTP scheme, leaves nothing behind.
                _cache[uri] = new HttpStorage(Host, uri);
                return _cache[uri];
            }
            catch (Exception e)
            {
                throw new StorageSiteException($"Error loading from {uri}", uri, e);
            }
        }
        public override HttpStorage Store(Uri uri)
        {
            return null;
        }

        public override bool Move(Uri uri, Uri newUri)
        {
            return false;
        }
        public override bool Delete(Uri uri)
        {
            return false;
        }
        public override IStorageSiteLibrary Query(Uri uri, LanguageSpec languageSpec)
        {
            var entry = new StorageEntry(uri);
            // Resolving "." gives the containing directory: a URI ending in /scripts/a.py becomes
            // the same URI ending in /scripts/.
            return new StorageEntryLibrary(new Uri(uri, "."), entry.LanguageSpec, entry);
        }
        public override IStorageSiteFastLibrary QueryFast(Uri uri, LanguageSpec languageSpec)
        {
            var entry = new StorageEntry(uri);
            return new StorageEntryFastLibrary(new Uri(uri, "."), entry.LanguageSpec, entry);
        }

        public override bool CanOpen<TParent>()
        {
            return false;
        }
        public override IStorageSiteContext Open<TParent>(TParent _1, StorageSiteTheme _2)
        {
            return null;
        }

        /// <summary>
        /// Static, so all instances share it, and no code here ever removes an entry.
        /// </summary>
        private static readonly Dictionary<Uri, HttpStorage> _cache = new();
    }
}

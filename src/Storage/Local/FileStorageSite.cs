/*
 * Abstract base for storage sites that handle file-scheme URIs. Any absolute file URI belongs to
 * it, and existence is checked against both the file and the directory. Query and QueryFast turn
 * an existing file into a library rooted at its containing directory holding that one entry, and
 * an existing directory into a mutable directory library; anything else gets a plain entry
 * library. Load and Store both construct a FileStorage and wrap construction failures in a
 * StorageSiteException carrying the URI, while Move and Delete call the File APIs directly.
 */
using System;
using System.IO;
using Rhino.Runtime.Code.Languages;

namespace Rhino.Runtime.Code.Storage.Local
{
    public abstract class FileStorageSite : StorageSite<FileStorage>
    {
        protected FileStorageSite() : base(new[] { Uri.UriSchemeFile })
        {
        }

        /// <summary>
        /// There is no setter or initializer here, so this site reports false.
        /// </summary>
        public override bool IsReadOnly { get; }
        public override bool IsBaseOf(Uri uri, out Uri baseUri)
        {
            baseUri = null;
            // Relative or non-file URIs return false with baseUri left null.
            if (IsAbsoluteFileUri(uri))
            {
                // Use the empty file uri used to represent the base of
                // all local files as the base of all absolute file uris.
                baseUri = StorageExtensions.EmptyFileUri;
                return true;
            }
            return false;
        }
        public override bool Exists(Uri uri)
        {
            if (IsAbsoluteFileUri(uri))
            {
                var path = uri.ToPath();
                return Directory.Exists(path)
                    || File.Exists(path);
            }
            return false;
        }
        public override IStorageSiteLibrary Query(Uri uri, LanguageSpec languageSpec)
        {
            if (IsAbsoluteFileUri(uri))
            {
                var path = uri.ToPath();
                if (File.Exists(path))
                {
                    // Direct file paths instead represent
                    // a directory library rather than a scroll
                    // since we can request other files from
                    // the base directory as well.
                    // E.G. given /data/one.py,
                    // we can also grab /data/two.py.
                    if (Path.GetDirectoryName(path).ToUri() is Uri dir)
                    {
                        var entry = new StorageEntry(uri);
                        return new StorageEntryLibrary(dir, entry.LanguageSpec, entry);
                    }
                }
                else if (Directory.Exists(path))
                {
                    // Existing directories get a mutable library that uses the caller's
                    // languageSpec.
                    return new StorageSiteMutableDirectoryLibrary(uri, languageSpec);
                }
            }
            // Nonexistent paths and non-file URIs fall back to a plain entry library for the URI
            // as given.
            return new StorageEntryLibrary(uri, languageSpec);
        }
        public override IStorageSiteFastLibrary QueryFast(Uri uri, LanguageSpec languageSpec)
        {
            if (IsAbsoluteFileUri(uri))
            {
                var path = uri.ToPath();
                if (File.Exists(path))
                {
                    // Mirrors Query, returning the fast library types for the same three cases.
                    if (Path.GetDirectoryName(path).ToUri() is Uri dir)
                    {
                        var entry = new StorageEntry(uri);
                        return new StorageEntryFastLibrary(dir, entry.LanguageSpec, entry);
                    }
                }
                else if (Directory.Exists(path))
                {
                    return new StorageSiteMutableFastDirectoryLibrary(uri, languageSpec);
                }
            }
            return new StorageEntryFastLibrary(uri, languageSpec);
        }
        public override FileStorage Load(Uri uri)
        {
            // Load and Store do the same work and differ only in the error message.
            try
            {
                return CreateStorage(uri);
            }
            catch (Exception e)
            {
                throw new StorageSiteException($"Error loading from {uri}", uri, e);
            }
        }
        public override FileStorage Store(Uri uri)
        {
            try
            {
                return CreateStorage(uri);
            }
            catch (Exception e)
            {
                throw new StorageSiteException($"Error storing to {uri}", uri, e);
            }
        }
        public override bool Move(Uri uri, Uri newUri)
        {
            // File.Move throws rather than returning false, for example when the destination
            // already exists, so true means the move happened.
            File.Move(uri.ToPath(), newUri.ToPath());
            return true;
        }
        public override bool Delete(Uri uri)
        {
            // File.Delete does not throw for a file that does not exist, so true is returned even
            // when nothing was deleted.
            File.Delete(uri.ToPath());
            return true;
        }

        protected bool IsAbsoluteFileUri(Uri uri)
        {
            // Both checks are needed: IsFile throws for a relative URI, and IsAbsoluteUri is
            // tested first so that case short-circuits.
            return uri.IsAbsoluteUri && uri.IsFile;
        }

        private static FileStorage CreateStorage(Uri uri) => new(uri);
    }
}

/*
 * Binds the generic directory library to LibraryPath, StorageEntry and LibraryShelf, supplying the
 * factory methods the base class calls to build paths, entries and shelves.
 */
using System;
using System.Collections.Generic;
using Rhino.Runtime.Code.Languages;

namespace Rhino.Runtime.Code.Storage.Local
{
    public class StorageSiteDirectoryLibrary : StorageSiteDirectoryLibrary<LibraryShelf<LibraryPath, StorageEntry>, LibraryPath, StorageEntry>
    {
        /// <summary>
        /// Without a language spec the library accepts entries of any language.
        /// </summary>
        public StorageSiteDirectoryLibrary(Uri directoryUri) : base(directoryUri, LanguageSpec.Any)
        {
        }
        public StorageSiteDirectoryLibrary(Uri directoryUri, LanguageSpec languageSpec) : base(directoryUri, languageSpec)
        {
        }

        protected override LibraryPath CreatePath(Uri uri) => new(uri);
        protected override StorageEntry CreateEntry(Uri path) => new(path);
        protected override LibraryShelf<LibraryPath, StorageEntry> CreateShelf(LibraryPath path, IEnumerable<LibraryPath> paths, IEnumerable<StorageEntry> codes)
        {
            return new LibraryShelf<LibraryPath, StorageEntry>(path, paths, codes);
        }
    }
}

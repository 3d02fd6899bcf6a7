using System;
using System.Collections.Generic;

using Rhino.Runtime.Code.Languages;

namespace Rhino.Runtime.Code.Storage
{
  /// <summary>
  /// Library of storage entries.
  /// </summary>
  public sealed class StorageEntryLibrary : Library<StorageEntry>, IStorageSiteLibrary
  {
    /// <summary>
    /// If true then file system library will also enumerate hidden files and directories.
    /// </summary>
    public bool EnumerateHidden { get; set; }

    /// <summary>
    /// Constructs a new instance of the library.
    /// </summary>
    /// <param name="baseUri">The base uri for the library.</param>
    public StorageEntryLibrary(Uri baseUri)
      : base(baseUri)
    { }

    public StorageEntryLibrary(Uri baseUri, LanguageSpec languageSpec)
      : base(baseUri, languageSpec)
    { }

    public StorageEntryLibrary(Uri baseUri, StorageEntry entry)
      : base(baseUri, new StorageEntry[] { entry })
    { }

    public StorageEntryLibrary(Uri baseUri, LanguageSpec languageSpec, StorageEntry entry)
      : base(baseUri, languageSpec, new StorageEntry[] { entry })
    { }

    public StorageEntryLibrary(Uri baseUri, IEnumerable<StorageEntry> entries)
      : base(baseUri, entries)
    { }

    public StorageEntryLibrary(Uri baseUri, LanguageSpec languageSpec, IEnumerable<StorageEntry> entries)
      : base(baseUri, languageSpec, entries)
    { }
  }
}

using System;
using System.Collections.Generic;

using Rhino.Runtime.Code.Languages;

namespace Rhino.Runtime.Code.Storage
{
  /// <summary>
  /// Library of storage entries, similar to default library but 
  /// doesn't need to be expanded in order to enumerate its values.
  /// </summary>
  public sealed class StorageEntryFastLibrary : FastLibrary<StorageEntry>, IStorageSiteFastLibrary
  {
    /// <summary>
    /// If true then file system library will also enumerate hidden files and directories.
    /// </summary>
    public bool EnumerateHidden { get; set; }

    /// <summary>
    /// Constructs a new instance of the library.
    /// </summary>
    /// <param name="baseUri">The base uri for the library.</param>
    public StorageEntryFastLibrary(Uri baseUri)
      : base(baseUri)
    { }

    public StorageEntryFastLibrary(Uri baseUri, LanguageSpec languageSpec)
      : base(baseUri, languageSpec)
    { }

    public StorageEntryFastLibrary(Uri baseUri, StorageEntry entry)
      : base(baseUri, new StorageEntry[] { entry })
    { }

    public StorageEntryFastLibrary(Uri baseUri, LanguageSpec languageSpec, StorageEntry entry)
      : base(baseUri, languageSpec, new StorageEntry[] { entry })
    { }

    public StorageEntryFastLibrary(Uri baseUri, IEnumerable<StorageEntry> entries)
      : base(baseUri, entries)
    { }

    public StorageEntryFastLibrary(Uri baseUri, LanguageSpec languageSpec, IEnumerable<StorageEntry> entries)
      : base(baseUri, languageSpec, entries)
    { }

    /// <inheritdoc />
    public override bool IsExpanded(LibraryPath path)
    {
      return true;
    }

    /// <inheritdoc />
    public override void Expand(LibraryPath path)
    {}

    /// <summary>
    /// This method is not supported on FastLibrary
    /// </summary>
    public override void Expand(LibraryPath path, LibraryFilter filter)
    {}

    /// <inheritdoc />
    public override void Reduce(LibraryPath path)
    {}
  }
}

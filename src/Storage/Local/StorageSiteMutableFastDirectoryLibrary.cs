/*
 * Adds write operations to the watcher-backed, lazily expanded directory library. Add, Move and
 * Remove forward to StorageSiteExtensions with a timeout that is fixed at construction. The closed
 * generic class uses LibraryPath and StorageEntry and passes a timeout of 3.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage.Local;
using Rhino.Runtime.Code.Text;
using System.Collections;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Storage.Remote;

namespace Rhino.Runtime.Code.Storage.Local
{
  public class StorageSiteMutableFastDirectoryLibrary : StorageSiteMutableFastDirectoryLibrary<LibraryShelf<LibraryPath, StorageEntry>, LibraryPath, StorageEntry>
  {
    public StorageSiteMutableFastDirectoryLibrary(Uri directoryUri) : base(directoryUri, LanguageSpec.Any, timeout: 3) { }
    public StorageSiteMutableFastDirectoryLibrary(Uri directoryUri, LanguageSpec languageSpec) : base(directoryUri, languageSpec, timeout: 3) { }

    /// <summary>
    /// CreatePath receives URIs that AddEntries has already made relative to Base, while
    /// CreateEntry receives full file URIs.
    /// </summary>
    protected override LibraryPath CreatePath(Uri uri) => new LibraryPath(uri);
    protected override StorageEntry CreateEntry(Uri path) => new StorageEntry(path);
    protected override LibraryShelf<LibraryPath, StorageEntry> CreateShelf(LibraryPath path, IEnumerable<LibraryPath> paths, IEnumerable<StorageEntry> codes)
      => new LibraryShelf<LibraryPath, StorageEntry>(path, paths, codes);
  }

  public abstract class StorageSiteMutableFastDirectoryLibrary<TShelf,TPath,TCode> : StorageSiteFastDirectoryLibrary<TShelf, TPath, TCode>, IStorageSiteMutableLibrary 
    where TShelf : LibraryShelf<TPath, TCode>
    where TPath : class, ILibraryPath
    where TCode : Template
  {
    /// <summary>
    /// Readonly and set only by the parameterized constructor, so an instance built through the
    /// data constructor keeps 0.
    /// </summary>
    readonly int _timeout;

    [DataConstructor]
    protected StorageSiteMutableFastDirectoryLibrary() { }

    public StorageSiteMutableFastDirectoryLibrary(Uri directoryUri, LanguageSpec languageSpec, int timeout = 3) : base(directoryUri, languageSpec)
    {
      _timeout = timeout;
    }

    public virtual bool Add(ICode code) => StorageSiteExtensions.Create(this, code, _timeout);
    public virtual bool Add(IEnumerable<ICode> codes)
    {
      var result = true;
      // The &= operator does not short-circuit, so every code is attempted even after a failure.
      // The result is true only if every create succeeds, and it is true for an empty sequence.
      foreach (var code in codes)
        result &= StorageSiteExtensions.Create(this, code, _timeout);
      return result;
    }
    public virtual bool Move(Uri uri, Uri newUri) => StorageSiteExtensions.Move(this, uri, newUri, _timeout);
    public virtual bool Remove(Uri uri) => StorageSiteExtensions.Remove(this, uri, _timeout);
  }
}

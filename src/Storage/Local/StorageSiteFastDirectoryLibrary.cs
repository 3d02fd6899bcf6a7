/*
 * Builds a lazily expanded library over a local directory tree. Expanding a path lists its
 * immediate subdirectories as queued, unexpanded paths and adds its files to m_codes after filter,
 * LanguageSpec and hidden checks; reducing it removes them again. The root is special: expanding
 * it rebuilds from Base and reducing it clears everything. A FastDirectoryWatcher on Base, created
 * when events are enabled, turns file system changes into OnLibraryChanged, which resets the
 * library to the queued root alone.
 */
using System.IO;
using System;
using System.Collections.Generic;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage.Local;
using Rhino.Runtime.Code.Text;
using System.Linq;
using System.Collections;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Storage.Local
{
  /// <summary>
  /// Implements a storage directory library
  /// </summary>
  public class StorageSiteFastDirectoryLibrary : StorageSiteFastDirectoryLibrary<LibraryShelf<LibraryPath, StorageEntry>, LibraryPath, StorageEntry>
  {
    /// <summary>
    /// Accepts any language; the base constructors throw ArgumentException for a URI that is not a
    /// file URI.
    /// </summary>
    public StorageSiteFastDirectoryLibrary(Uri directoryUri) : this(directoryUri, LanguageSpec.Any) { }
    public StorageSiteFastDirectoryLibrary(Uri directoryUri, LanguageSpec languageSpec) : base(directoryUri, languageSpec) { }

    protected override LibraryPath CreatePath(Uri uri) => new LibraryPath(uri);
    protected override StorageEntry CreateEntry(Uri path) => new StorageEntry(path);
    protected override LibraryShelf<LibraryPath, StorageEntry> CreateShelf(LibraryPath path, IEnumerable<LibraryPath> paths, IEnumerable<StorageEntry> codes)
      => new LibraryShelf<LibraryPath, StorageEntry>(path, paths, codes);
  }

  public abstract class StorageSiteFastDirectoryLibrary<TShelf, TPath, TCode> : StorageSiteFastLibrary<TShelf, LibraryFilter, TPath, TCode> 
    where TShelf : LibraryShelf<TPath, TCode>
    where TPath : class, ILibraryPath
    where TCode : Template
  {
    /// <summary>
    /// Null while events are disabled, so every use is null-checked.
    /// </summary>
    FastDirectoryWatcher _watcher;

    [DataConstructor]
    protected StorageSiteFastDirectoryLibrary() { }

    protected StorageSiteFastDirectoryLibrary(Uri baseUri) : base(baseUri, LanguageSpec.Any) { }
    protected StorageSiteFastDirectoryLibrary(Uri baseUri, LanguageSpec langSpec) : base(baseUri, langSpec) { }

    protected override void SafeExpand(TPath path) => SafeExpand(path, LibraryFilter.Any);
    protected override void SafeExpand(TPath path, LibraryFilter filter)
    {
      // Root expansion starts over: ClearEntries empties m_codes and requeues only the root, and
      // then the children of Base are added.
      if (path.IsRoot)
      {
        UpdateBasePath(filter);
        return;
      }
      UpdatePath(path, filter);

      // Only non-root paths are registered, because the watcher is constructed on Base itself.
      _watcher?.Watch(path.Uri);
    }

    protected override void SafeReduce(TPath path)
    {
      if (path.IsRoot)
      {
        ClearBasePath();
        return;
      }
      _watcher?.Unwatch(path.Uri);

      ClearPath(path);
    }

    void UpdateBasePath(LibraryFilter filter)
    {
      // These helpers take the write lock themselves, even when they are reached from Expand or
      // Reduce, which already hold it.
      m_lock.EnterWriteLock();
      try
      {
        ClearEntries();
        AddEntries(Base, filter);
      }
      finally
      {
        if (m_lock.IsWriteLockHeld)
          m_lock.ExitWriteLock();
      }
    }
    void UpdatePath(TPath path, LibraryFilter filter)
    {
      m_lock.EnterWriteLock();
      try
      {
        // Relative paths, such as those AddEntries builds with GetRelativeUri, are resolved
        // against Base.
        if (path.Uri.IsAbsoluteUri)
        {
          AddEntries(path.Uri, filter);
          return;
        }
        AddEntries(new Uri(Base, path.Uri), filter);
      }
      finally
      {
        if (m_lock.IsWriteLockHeld)
          m_lock.ExitWriteLock();
      }
    }

    void ClearBasePath()
    {
      m_lock.EnterWriteLock();
      try
      {
        ClearEntries();
      }
      finally
      {
        if (m_lock.IsWriteLockHeld)
          m_lock.ExitWriteLock();
      }
    }
    void ClearPath(TPath path)
    {
      m_lock.EnterWriteLock();
      try
      {
        var codes = GetCodes(path);
        foreach (var code in codes)
        {
          // Each code that GetCodes returns is expected to be in m_codes. A missing one throws
          // LibraryCodeMissingException, and codes removed before it stay removed.
          if (!m_codes.Remove(code))
            throw new LibraryCodeMissingException(code.Id);
          OnCodeRemoved(code);
        }
      }
      finally
      {
        if (m_lock.IsWriteLockHeld)
          m_lock.ExitWriteLock();
      }
    }

    void AddEntries(Uri uri, LibraryFilter filter)
    {
      var path = uri.ToPath();
      // A missing directory adds nothing and leaves the queued set as it is.
      if (!Directory.Exists(path))
        return;

      var directory = new DirectoryInfo(path);

      m_lock.EnterWriteLock();
      try
      {
        // First pass: each top-level subdirectory that passes the hidden check becomes a path
        // relative to Base and is queued, so it reports as unexpanded until Expand reaches it.
        var directories = directory.GetDirectories("*.*", SearchOption.TopDirectoryOnly);
        foreach (var item in directories)
        {
          if (!EnumerateHidden && item.Attributes.HasFlag(FileAttributes.Hidden))
            continue;

          var itemUri = new Uri(item.FullName.ToDirectoryPath());
          var itemRelative = Base.GetRelativeUri(itemUri);

          m_queuedPaths.Add(CreatePath(itemRelative));
        }
      }
      finally
      {
        if (m_lock.IsWriteLockHeld)
          m_lock.ExitWriteLock();
      }

      m_lock.EnterWriteLock();
      try
      {
        var any = LanguageSpec == LanguageSpec.Any;
        var files = directory.GetFiles("*.*", SearchOption.TopDirectoryOnly);
        foreach (var item in files)
        {
          var code = CreateEntry(new Uri(item.FullName));
          if (!filter.Matches(code))
            continue;

          // Hidden files are dropped only when their entry has LanguageSpec.Any. For example, with
          // EnumerateHidden false, a hidden file whose entry reports a specific language is still
          // added.
          if (!EnumerateHidden && item.Attributes.HasFlag(FileAttributes.Hidden) && code.LanguageSpec == LanguageSpec.Any)
            continue;

          // A specific library LanguageSpec skips entries whose language it does not match, while
          // Any accepts every language.
          if (!any && !LanguageSpec.Matches(code.LanguageSpec))
            continue;

          m_codes.Add(code);
        }
      }
      finally
      {
        if (m_lock.IsWriteLockHeld)
          m_lock.ExitWriteLock();
      }
    }

    protected override void OnEventsEnabled()
    {
      base.OnEventsEnabled();

      if (_watcher is object)
        return;

      _watcher = new FastDirectoryWatcher(Base);
      _watcher.Changed += OnContainerChanged;
      // Only LibraryEventFilter.Contents maps to StorageEventFilter.Contents; every other value
      // becomes None.
      _watcher.EventsFilter = LibraryEventFilter.Contents == EventsFilter ? StorageEventFilter.Contents : StorageEventFilter.None;
      _watcher.Enabled = true;
    }

    protected override void OnEventsDisabled()
    {
      base.OnEventsDisabled();

      if (_watcher is null)
        return;

      _watcher.Changed -= OnContainerChanged;

      _watcher.Enabled = false;
      // Dropping the reference lets the next OnEventsEnabled build a new watcher.
      _watcher = null;
    }

    protected void OnContainerChanged()
    {
      // The base class override clears all entries before notifying, so any change collapses the
      // library back to the queued root.
      OnLibraryChanged();
    }

    protected override void OnEventsFilterChanged()
    {
      base.OnEventsFilterChanged();

      if (_watcher is null)
        return;

      _watcher.EventsFilter = LibraryEventFilter.Contents == EventsFilter ? StorageEventFilter.Contents : StorageEventFilter.None;
    }

    public override void Read(IReader reader)
    {
      base.Read(reader);
      // The private watcher is not set by base.Read, so a new one is built for the deserialized
      // Base and subscribed.
      _watcher = new FastDirectoryWatcher(Base);
      _watcher.Changed += OnContainerChanged;
    }
  }
}

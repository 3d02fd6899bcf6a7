/*
 * Keeps an in-memory list of code entries that mirrors the files under a base directory, and
 * rebuilds it under a write lock whenever the library reports a change. UpdateBasePath scans the
 * directory recursively and creates an entry for each file. It drops entries that the filter
 * rejects, hidden entries with no specific language, and entries whose language does not match.
 * Enabling events attaches a DirectoryWatcher to the base, and its Changed event reaches
 * OnLibraryChanged through OnContainerChanged, which rescans before the base notification. The
 * signature joins the base address with each entry's file write time, so touching a file changes
 * it.
 */
using System.IO;
using System;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage.Local;
using Rhino.Runtime.Code.Text;
using System.Linq;
using System.Text;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Storage.Remote;

namespace Rhino.Runtime.Code.Storage.Local
{
  /// <summary>
  /// Implements a storage directory library with all codes pre-loaded
  /// </summary>
  public abstract class StorageSiteDirectoryLibrary<TShelf,TPath,TCode> : StorageSiteLibrary<TShelf, LibraryFilter, TPath, TCode> 
    where TShelf : LibraryShelf<TPath, TCode>
    where TPath : class, ILibraryPath
    where TCode : Template
  {
    /// <summary>
    /// The watcher is created in OnEventsEnabled and dropped in OnEventsDisabled. It is null while
    /// events are off, and both methods test for null so that they neither create nor detach a
    /// watcher twice.
    /// </summary>
    DirectoryWatcher _watcher;

    [DataConstructor]
    protected StorageSiteDirectoryLibrary() { }

    protected StorageSiteDirectoryLibrary(Uri baseUri) : base(baseUri, LanguageSpec.Any) { }
    /// <summary>
    /// Only this overload scans at construction. The baseUri-only overload and the data constructor
    /// call the base directly and leave the list unscanned until the first library change.
    /// </summary>
    protected StorageSiteDirectoryLibrary(Uri baseUri, LanguageSpec langSpec) : base(baseUri, langSpec)
    {
      UpdateBasePath(LibraryFilter.Any);
    }

    protected override void OnLibraryChanged()
    {
      // The rescan runs before the base notification, so handlers of the change already see the
      // refreshed list.
      UpdateBasePath(LibraryFilter.Any);
      base.OnLibraryChanged();
    }
    protected void UpdateBasePath(LibraryFilter filter)
    {
      var path = Base.ToPath();
      // When the base directory is missing, the list is emptied and the method returns, so a
      // removed folder yields an empty library rather than stale entries.
      if (!Directory.Exists(path))
      {
        m_lock.EnterWriteLock();
        try
        {
          m_codes.Clear();
        }
        finally
        {
          if (m_lock.IsWriteLockHeld)
            m_lock.ExitWriteLock();
        }
        return;
      }

      var directory = new DirectoryInfo(path);

      m_lock.EnterWriteLock();
      try
      {
        // When the library's spec is LanguageSpec.Any, the language check below is skipped, and
        // every file that passes the filter and the hidden-file rule is kept.
        var any = LanguageSpec == LanguageSpec.Any;
        var searchOption = SearchOption.AllDirectories;

        // The list is cleared and refilled inside one write lock, so nobody else holding the lock
        // sees a half-built list.
        m_codes.Clear();
        foreach (var file in directory.GetFiles("*.*", searchOption))
        {
          var code = CreateEntry(new Uri(file.FullName));
          if (!filter.Matches(code))
            continue;

          // A hidden file is skipped only when its entry has no specific language. Hidden files
          // that resolve to a language are kept even when EnumerateHidden is false.
          if (!EnumerateHidden
            && file.Attributes.HasFlag(FileAttributes.Hidden)
            && code.LanguageSpec == LanguageSpec.Any)
            continue;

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

      _watcher = new DirectoryWatcher(Base, false);
      _watcher.Changed += OnContainerChanged;
      // Only LibraryEventFilter.Contents maps to StorageEventFilter.Contents, and any other value
      // maps to None. OnEventsFilterChanged repeats this mapping, and the two must stay in step.
      _watcher.EventsFilter = LibraryEventFilter.Contents == EventsFilter ? StorageEventFilter.Contents : StorageEventFilter.None;
      _watcher.Enabled = true;
    }

    protected override void OnEventsDisabled()
    {
      base.OnEventsDisabled();

      if (_watcher is null)
        return;

      // The handler is detached before the watcher is disabled and dropped, so a late event no
      // longer triggers a rescan.
      _watcher.Changed -= OnContainerChanged;

      _watcher.Enabled = false;
      _watcher = null;
    }

    protected void OnContainerChanged()
    {
      OnLibraryChanged();
    }

    protected override void OnEventsFilterChanged()
    {
      base.OnEventsFilterChanged();

      if (_watcher is null)
        return;

      _watcher.EventsFilter = LibraryEventFilter.Contents == EventsFilter ? StorageEventFilter.Contents : StorageEventFilter.None;
    }

    public override string Signature
    {
      get
      {
        var data = new StringBuilder();
        data.Append(Base.ToString());

        foreach (var code in GetCodes())
        {
          // An entry whose Uri is null or gives an empty path contributes its own Signature
          // instead of a file time.
          var path = code.Uri?.ToPath();
          if (string.IsNullOrEmpty(path))
          {
            data.Append(code.Signature);
            continue;
          }

          var file = new FileInfo(path);
          // The local write time is appended as text, so rewriting a file with identical content
          // still changes the signature.
          data.Append(file.LastWriteTime.ToString());
        }

        return StorageCharData.ComputeSignature(data.ToString());
      }
    }

    /// <summary>
    /// Only the base address is read and written, under the key "base". The entry list itself is
    /// not serialized.
    /// </summary>
    public override void Read(IReader reader) => ReadBase(reader, "base");
    public override void Write(IWriter writer) => WriteBase(writer, "base");
  }
}

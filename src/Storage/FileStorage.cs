/*
 * Keeps a file's bytes and signature-based state in memory, and follows the file through a
 * FileSystemWatcher on its directory, filtered to its name. The constructor loads the file and
 * then starts the watcher. Load rereads the file, Store writes it with watcher events paused, and
 * the watcher callbacks reload on change or rebuild the watcher on rename or delete. Each of these
 * raises its matching storage event, and the watcher callbacks run on threads other than the
 * caller's.
 */
using System;
using System.IO;
using System.Threading;

namespace Rhino.Runtime.Code.Storage
{
  /// <summary>
  /// Loads and syncs source code from a local file.
  /// </summary>
  public class FileStorage : Storage, IEquatable<FileStorage>
  {
    private FileSystemWatcher _fileWatcher;
    private readonly object _ioLock = new object();

    public string FilePath { get; private set; }

    public FileStorage(string path)
    {
      FilePath = path;
      LoadFileData();
      ResetFileWatcher();
    }

    public override string Uri => FilePath;

    public override string Title => Path.GetFileName(FilePath);

    public override StorageData Load()
    {
      LoadFileData();
      StorageLoaded?.Invoke(this, new StorageLoadedEventArgs());
      return Data;
    }

    public override void Store(StorageData data)
    {
      // Pausing events keeps this write from coming back through OnChanged as an outside change;
      // finally turns them back on even if the write throws.
      _fileWatcher.EnableRaisingEvents = false;
      try
      {
        lock (_ioLock)
          File.WriteAllBytes(Uri, data.Bytes);
        // State and Data are updated only after the bytes are written, so a failed write leaves
        // both as they were.
        _curState = new StorageState(data.Signature);
        Data = data;
        StorageStored?.Invoke(this, new StorageStoredEventArgs());
      }
      finally
      {
        _fileWatcher.EnableRaisingEvents = true;
      }
    }

    public bool Equals(FileStorage other)
    {
      if (other == null) return false;
      return FilePath == other.FilePath;
    }

    public override bool Equals(object obj)
    {
      if (obj == null) return false;
      if (obj is FileStorage fileStorage)
        return Equals(fileStorage);
      return base.Equals(obj);
    }

    public override int GetHashCode()
    {
      return FilePath.GetHashCode();
    }

    #region events

    public override event EventHandler<StorageStateChangedEventArgs> StorageStateChanged;

    public override event EventHandler<StorageLoadedEventArgs> StorageLoaded;

    public override event EventHandler<StorageStoredEventArgs> StorageStored;

    public override event EventHandler<StorageRenamedEventArgs> StorageRenamed;

    public override event EventHandler<StorageDeletedEventArgs> StorageDeleted;

    private void OnChanged(object source, FileSystemEventArgs e)
    {
      // The state before and after the reload goes into the event so handlers can compare
      // signatures.
      FilePath = e.FullPath;
      var fromState = _curState;
      LoadFileData();
      var toState = _curState;
      StorageStateChanged?.Invoke(this, new StorageStateChangedEventArgs(fromState, toState));
    }

    private void OnRenamed(object source, RenamedEventArgs e)
    {
      FilePath = e.FullPath;
      // The watcher filter holds the old file name, so the watcher is rebuilt for the new path.
      ResetFileWatcher();
      StorageRenamed?.Invoke(this, new StorageRenamedEventArgs(e.OldFullPath, e.FullPath));
    }

    private void OnDeleted(object source, FileSystemEventArgs e)
    {
      FilePath = e.FullPath;
      ResetFileWatcher();
      StorageDeleted?.Invoke(this, new StorageDeletedEventArgs());
    }

    #endregion

    private void LoadFileData()
    {
      // Up to three reads, 500 ms apart; the filter catches failures only on the first two tries,
      // so a third failure propagates. For example, two failed reads and a good one take about one
      // second.
      var tries = 3;
      var attemptDelay = 500;
      for (var tryno = 1; tryno <= tries; tryno++)
      {
        try
        {
          Data = new StorageData(File.ReadAllBytes(Uri));
          _curState = new StorageState(Data.Signature);
        }
        catch when (tryno < tries)
        {
          Thread.Sleep(attemptDelay);
          continue;
        }
        break;
      }
    }

    private void ResetFileWatcher()
    {
      RhinoCode.Logger.Info($"File watcher start: {FilePath}");
      DisposeFileWatcher();

      // FilePath needs a directory part, since an empty directory makes the FileSystemWatcher
      // constructor throw.
      var path = Path.GetDirectoryName(FilePath);
      var filter = Path.GetFileName(FilePath);
      _fileWatcher = new FileSystemWatcher(path)
      {
        NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite,
        Filter = filter,
      };

      _fileWatcher.Changed += OnChanged;
      _fileWatcher.Renamed += OnRenamed;
      _fileWatcher.Deleted += OnDeleted;
      _fileWatcher.EnableRaisingEvents = true;
    }

    private void DisposeFileWatcher()
    {
      if (_fileWatcher != null)
      {
        _fileWatcher.EnableRaisingEvents = false;
        _fileWatcher.Dispose();
      }
    }

    public override void Dispose()
    {
      DisposeFileWatcher();
      RhinoCode.Logger.Info($"File watcher stop: {FilePath}");
    }
  }
}

/*
 * Storage over one local file. Reads retry on I/O errors, and writes mute the watcher so a save by
 * this code does not report itself as an outside change. A FileSystemWatcher on the file's parent
 * directory, filtered to its name, keeps the path, title, read-only flag and expired/deleted flags
 * current and raises the base class's changed, renamed, deleted and read-only notifications. The
 * watcher is created and destroyed by the base class's enable and disable callbacks and retuned by
 * its filter callback.
 */
using System;
using System.IO;
using System.Threading;

namespace Rhino.Runtime.Code.Storage.Local
{
    public class FileStorage : Storage
    {
        /// <summary>
        /// Rewritten by the watcher callbacks, so after a rename inside the same directory reads
        /// and writes follow the new name.
        /// </summary>
        protected string m_localPath = string.Empty;
        /// <summary>
        /// Null while events are disabled or when the file was missing at the last ResetWatcher;
        /// every use checks for null first.
        /// </summary>
        protected FileSystemWatcher m_fswatcher;

        public override Uri Uri { get; protected set; }
        public override string Title { get; protected set; }

        public FileStorage(string filePath) : this(filePath.ToUri())
        {
        }
        public FileStorage(Uri uri)
        {
            if (uri is null)
            {
                throw new ArgumentNullException(nameof(uri));
            }
            if (!uri.IsFile)
            {
                // Only file-scheme URIs are accepted; other schemes fail before any state is set.
                throw new Exception($"\"{uri}\" is not a file path");
            }

            // The path must be set before CheckReadOnly, which inspects the file at m_localPath;
            // InitState runs last, once the URI, title and read-only flag are in place.
            m_localPath = uri.ToPath();
            SetUriAndTitle(uri);
            CheckReadOnly();
            InitState(uri);
        }

        public override DateTime GetLastWrite()
        {
            if (File.Exists(m_localPath))
            {
                // The file system gives local time, which is converted to UTC.
                return File.GetLastWriteTime(m_localPath).ToUniversalTime();
            }

            throw new StorageException($"File does not exist at {m_localPath}");
        }
        protected override StorageData LoadData()
        {
            if (File.Exists(m_localPath))
            {
                const int attempts = 3;
                const int wait = 500;
                // Attempts 1 and 2 swallow an IOException and sleep 500 ms each; on attempt 3 the
                // filter is false, so that IOException propagates unchanged. Exceptions other than
                // IOException propagate at once.
                for (int i = 1; i <= attempts; i++)
                {
                    try
                    {
                        return new StorageData(File.ReadAllBytes(m_localPath));
                    }
                    catch (IOException) when (i < attempts)
                    {
                        // If we're here, we probably got a 
                        // path with some server data in it.
                        // It may be timed out, so we wait, and try again.
                        Thread.Sleep(wait);
                        continue;
                    }
                }
                throw new IOException($"Failed to read from {m_localPath} ({attempts} attempts)");
            }
            throw new StorageException($"File does not exist at {m_localPath}");
        }
        protected override void StoreData(StorageData data)
        {
            // The finally block re-enables raising even if the write throws, so a failed save does
            // not leave the watcher muted.
            if (m_fswatcher is not null)
            {
                // Turn off notification when saving from code
                // so that we don't trigger a change event..
                m_fswatcher.EnableRaisingEvents = false;
            }
            try
            {
                m_localPath.WriteFile(data.Bytes);
            }
            finally
            {
                if (m_fswatcher is not null)
                {
                    m_fswatcher.EnableRaisingEvents = true;
                }
            }
        }
        
        protected override void OnEventFilterChanged()
        {
            base.OnEventFilterChanged();
            // Reapplies the notify flags to the live watcher, if there is one.
            ResetWatcherFilters();
        }
        protected override void OnEventsEnabled()
        {
            base.OnEventsEnabled();
            // ResetWatcher leaves the field null when the file is missing, so a later enable tries
            // again.
            if (m_fswatcher is null)
            {
                ResetWatcher();
            }
        }
        protected override void OnEventsDisabled()
        {
            base.OnEventsDisabled();
            if (m_fswatcher is not null)
            {
                DisposeWatcher();
            }
        }

        protected virtual void OnChanged(object source, FileSystemEventArgs e)
        {
            // Events for a path that no longer exists are ignored, so a change quickly followed by
            // a delete is handled only by OnDeleted.
            if (File.Exists(e.FullPath))
            {
                m_localPath = e.FullPath;
                var uri = new Uri(e.FullPath);

                // Captured before CheckReadOnly so the read-only event is raised only when the
                // flag actually flips, after the change event.
                var wasReadOnly = IsReadOnly;
                SetUriAndTitle(uri);
                CheckReadOnly();
                // The state is marked expired and not deleted, which also revives a storage marked
                // deleted when the file reappears.
                IsExpired = true;
                IsDeleted = false;
                OnStorageChanged(uri);

                if (wasReadOnly != IsReadOnly)
                {
                    OnStorageReadOnlyChanged(uri, wasReadOnly);
                }
            }
        }
        protected virtual void OnRenamed(object source, RenamedEventArgs e)
        {
            if (File.Exists(e.FullPath))
            {
                m_localPath = e.FullPath;
                var uri = new Uri(e.FullPath);

                if (m_fswatcher is not null)
                {
                    // The watcher keeps its directory, so moving the filter to the new name tracks
                    // renames within that directory only.
                    m_fswatcher.Filter = Path.GetFileName(e.FullPath);
                }

                SetUriAndTitle(uri);
                IsExpired = true;
                IsDeleted = false;
                OnStorageRenamed(new Uri(e.OldFullPath), uri);
            }
        }
        protected virtual void OnDeleted(object source, FileSystemEventArgs e)
        {
            // The path and URI are updated before the existence check, so they follow the event
            // even when a newly recreated file makes the check fail and no delete is reported.
            m_localPath = e.FullPath;
            var uri = new Uri(e.FullPath);

            if (!File.Exists(m_localPath))
            {
                SetUriAndTitle(uri);
                IsExpired = true;
                IsDeleted = true;

                OnStorageDeleted(uri);
            }
        }
        /// <summary>
        /// A re-created file is handled exactly like a change, which clears IsDeleted and expires
        /// the state.
        /// </summary>
        protected virtual void OnCreated(object source, FileSystemEventArgs e)
        {
            OnChanged(source, e);
        }

        protected virtual void ResetWatcher()
        {
            DisposeWatcher();

            // With no file there is no watcher, so a file created later goes unnoticed until
            // ResetWatcher runs again.
            if (!File.Exists(m_localPath))
            {
                RhinoCode.Logger.Debug($"Failed enabling watcher on a missing file: {m_localPath}");
                return;
            }

            RhinoCode.Logger.Debug($"File watcher start: {m_localPath}");

            var path = Path.GetDirectoryName(m_localPath);
            var name = Path.GetFileName(m_localPath);

            // Watching the parent directory filtered to the file's name means sibling files raise
            // nothing. LastWrite set here is cleared again by ResetWatcherFilters unless
            // EventsFilter is Contents.
            m_fswatcher = new FileSystemWatcher(path)
            {
                NotifyFilter = NotifyFilters.FileName
                             | NotifyFilters.DirectoryName
                             | NotifyFilters.LastWrite,
                Filter = name
            };

            m_fswatcher.Changed += OnChanged;
            m_fswatcher.Renamed += OnRenamed;
            m_fswatcher.Deleted += OnDeleted;
            m_fswatcher.Created += OnCreated;
            m_fswatcher.EnableRaisingEvents = true;

            ResetWatcherFilters();
        }
        protected virtual void ResetWatcherFilters()
        {
            if (m_fswatcher is null)
            {
                return;
            }

            // Always reset to avoid edge case bugs that
            // might occur when changing the filter.
            m_fswatcher.NotifyFilter &= ~NotifyFilters.LastWrite;
            m_fswatcher.NotifyFilter &= ~NotifyFilters.Size;

            if (StorageEventFilter.Contents == EventsFilter)
            {
                m_fswatcher.NotifyFilter |= NotifyFilters.LastWrite;
                m_fswatcher.NotifyFilter |= NotifyFilters.Size;
            }
        }
        protected virtual void DisposeWatcher()
        {
            if (m_fswatcher is null)
            {
                return;
            }

            RhinoCode.Logger.Debug($"File watcher stop: {m_localPath}");

            m_fswatcher.EnableRaisingEvents = false;
            m_fswatcher.Changed -= OnChanged;
            m_fswatcher.Renamed -= OnRenamed;
            m_fswatcher.Deleted -= OnDeleted;
            m_fswatcher.Created -= OnCreated;
            m_fswatcher.Dispose();
            m_fswatcher = null;
        }

        /// <summary>
        /// A missing file counts as writable.
        /// </summary>
        protected virtual void CheckReadOnly()
        {
            if (File.Exists(m_localPath))
            {
                IsReadOnly = new FileInfo(m_localPath).IsReadOnly;
            }
            else
            {
                IsReadOnly = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The watcher is released only on the disposing path; the base class then finishes
                // its own cleanup.
                DisposeWatcher();
            }

            base.Dispose(disposing);
        }
    }
}

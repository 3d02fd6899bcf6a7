/*
 * Watches one directory through a single FileSystemWatcher and re-raises every create, rename,
 * delete and change as a parameterless Changed event. The watcher starts in the constructor and is
 * rebuilt or torn down whenever Enabled actually flips. EventsFilter adds size and last-write
 * notifications only for Contents; otherwise just name changes are reported. With
 * includeSubdirectories the whole tree is watched, not just the first level.
 */
using System;
using System.IO;

namespace Rhino.Runtime.Code.Storage.Local
{
    public delegate void DirectoryWatcherEventHandler();

    /// <summary>
    /// Directory watcher that emits an empty event for all first-level files or directories changes in a directory.
    /// </summary>
    public class DirectoryWatcher
    {
        /// <summary>
        /// Fixed at construction, so each rebuilt watcher keeps the same recursion setting.
        /// </summary>
        private readonly bool _includeSubdirectories;
        private FileSystemWatcher _fswatcher;
        private StorageEventFilter _filter;

        public Uri Base { get; }

        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                // Only real transitions act, so setting Enabled to its current value does not
                // rebuild the watcher.
                if (value != _enabled)
                {
                    _enabled = value;
                    if (_enabled)
                    {
                        ResetWatcher();
                    }
                    else
                    {
                        DisposeWatcher();
                    }
                }
            }
        }
        public StorageEventFilter EventsFilter
        {
            get
            {
                return _filter;
            }
            set
            {
                // While disabled the watcher is null and this only stores the value; ResetWatcher
                // applies it on the next enable.
                _filter = value;
                ResetWatcherFilters();
            }
        }

        /// <summary>Event raised for all changes in the watched directory.</summary>
        public event DirectoryWatcherEventHandler Changed;

        /// <summary>
        /// Starts true because the constructor creates the watcher, which keeps the flag and the
        /// watcher's existence in step.
        /// </summary>
        private bool _enabled = true;
        public DirectoryWatcher(Uri directoryUri, bool includeSubdirectories = false)
        {
            // Non-file URIs are rejected before any state is set, so no watcher is ever created
            // for them.
            if (!directoryUri.IsFile)
            {
                throw new InvalidDirectoryUriException(directoryUri);
            }

            _includeSubdirectories = includeSubdirectories;
            Base = directoryUri;
            ResetWatcher();
        }

        private void OnChanged(object source, FileSystemEventArgs e)
        {
            // The file system arguments are dropped, so subscribers learn only that something
            // changed and must rescan to find out what.
            Changed?.Invoke();
        }
        private void ResetWatcher()
        {
            // Disposing first guarantees at most one live watcher, so events are never raised
            // twice.
            DisposeWatcher();

            var dir = Base.ToPath();
            RhinoCode.Logger.Debug($"Directory watcher start: {dir}");

            // The base notify filter covers only file and directory names, so content edits raise
            // nothing until ResetWatcherFilters adds Size and LastWrite.
            _fswatcher = new FileSystemWatcher(dir)
            {
                Filter = "*.*",
                NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName,
                IncludeSubdirectories = _includeSubdirectories
            };

            _fswatcher.Created += OnChanged;
            _fswatcher.Renamed += OnChanged;
            _fswatcher.Deleted += OnChanged;
            _fswatcher.Changed += OnChanged;
            _fswatcher.EnableRaisingEvents = true;

            ResetWatcherFilters();
        }
        private void ResetWatcherFilters()
        {
            if (_fswatcher is null)
            {
                return;
            }

            // Both flags are cleared before the test so that switching away from Contents removes
            // them; otherwise they would stay set from an earlier call.
            _fswatcher.NotifyFilter &= ~NotifyFilters.Size;
            _fswatcher.NotifyFilter &= ~NotifyFilters.LastWrite;

            if (StorageEventFilter.Contents == EventsFilter)
            {
                _fswatcher.NotifyFilter |= NotifyFilters.Size;
                _fswatcher.NotifyFilter |= NotifyFilters.LastWrite;
            }
        }

        private void DisposeWatcher()
        {
            if (_fswatcher is null)
            {
                return;
            }
            RhinoCode.Logger.Debug($"Directory watcher stop: {Base}");
            
            // Raising is stopped and the handlers detached before Dispose, so no late callback
            // reaches Changed.
            _fswatcher.EnableRaisingEvents = false;
            _fswatcher.Changed -= OnChanged;
            _fswatcher.Created -= OnChanged;
            _fswatcher.Renamed -= OnChanged;
            _fswatcher.Deleted -= OnChanged;
            _fswatcher.Dispose();
            // Nulling the field makes later DisposeWatcher and ResetWatcherFilters calls no-ops.
            _fswatcher = null;
        }
    }
}

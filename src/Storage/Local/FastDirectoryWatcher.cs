/*
 * Keeps a set of watched directory URIs and one non-recursive FileSystemWatcher per entry, all
 * feeding a single parameterless Changed event. Watch and Unwatch add or remove one watcher
 * without rebuilding the others, and Unwatch also drops every watched directory nested under the
 * removed one. Disabling disposes the watchers but keeps the set, so enabling recreates a watcher
 * for each recorded directory. The content-change handler is attached only while EventsFilter is
 * Contents.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Rhino.Runtime.Code.Storage.Local
{
    public delegate void FastDirectoryWatcherEventHandler();

    /// <summary>
    /// Directory watcher that emits an empty event for all first-level files or directories changes in a directory.
    /// This type is faster to refsh watch filters than a <see cref="DirectoryWatcher"/>, but cannot watch subdirs.
    /// </summary>
    public class FastDirectoryWatcher
    {
        /// <summary>
        /// _watched is the source of truth and survives disabling; _watchers holds only the live
        /// watchers, one per path, and is empty while disabled.
        /// </summary>
        private readonly HashSet<Uri> _watched = new HashSet<Uri>();
        private readonly IList<FileSystemWatcher> _watchers = new List<FileSystemWatcher>();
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
                if (value != _enabled)
                {
                    _enabled = value;
                    if (_enabled)
                    {
                        ResetWatchers();
                    }
                    else
                    {
                        DisposeWatchers();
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
                _filter = value;
                SetWatcherFilters();
            }
        }

        /// <summary>Event raised for all changes in the watched directories.</summary>
        public event FastDirectoryWatcherEventHandler Changed;

        private bool _enabled = true;
        public FastDirectoryWatcher(Uri directoryUri)
        {
            if (!directoryUri.IsFile)
            {
                throw new InvalidDirectoryUriException(directoryUri);
            }

            // The base directory goes into the set like any other, so Unwatch on Base removes its
            // watcher too.
            _watched.Add(directoryUri);
            Base = directoryUri;
            ResetWatchers();
        }

        /// <summary>
        /// AsEnumerable returns the set itself rather than a copy, so enumerating while Watch or
        /// Unwatch runs fails with a collection-modified exception.
        /// </summary>
        public IEnumerable<Uri> GetWatchedDirectories() => _watched.AsEnumerable();

        public void Watch(Uri directoryUri)
        {
            // Relative URIs resolve against Base: with Base ending in data/, "sub/" becomes
            // data/sub/, but with Base ending in data and no slash, "sub" replaces the last
            // segment.
            var uri = EnsureAbsoluteUri(directoryUri);
            // A duplicate makes Add return false and does nothing. While disabled the URI is only
            // recorded, and ResetWatchers creates its watcher on the next enable.
            if (_watched.Add(uri) && _enabled)
            {
                var epath = CreateWatcher(uri);
                // Applies the current EventsFilter so the new watcher matches the existing ones.
                SetWatcherFilters(epath);
                _watchers.Add(epath);
            }
        }
        public void Unwatch(Uri directoryUri)
        {
            var uri = EnsureAbsoluteUri(directoryUri);
            // Unknown URIs return early, which also ends the recursion below.
            if (_watched.Remove(uri))
            {
                var path = uri.ToPath();
                // The list is iterated over a copy because it is modified inside the loop; the
                // break relies on there being one watcher per path, matched by exact path string.
                foreach (var watcher in _watchers.ToArray())
                {
                    if (watcher.Path == path)
                    {
                        _watchers.Remove(watcher);
                        DisposeWatcher(watcher);
                        break;
                    }
                }
                // The trailing slash makes IsBaseOf treat the URI as a directory: without it, a
                // base ending in data would also match a sibling ending in database, because
                // IsBaseOf drops the last segment of a base with no slash.
                var baseUri = uri.AbsoluteUri.EndsWith("/") ? uri : new Uri(uri.AbsoluteUri + "/");
                // Each nested entry is unwatched recursively; entries already removed by a deeper
                // call make Remove return false and are skipped.
                foreach (var other in _watched.ToArray())
                {
                    if (baseUri.IsBaseOf(other))
                    {
                        Unwatch(other);
                    }
                }
            }
        }

        private Uri EnsureAbsoluteUri(Uri uri)
        {
            if (uri.IsAbsoluteUri)
            {
                return uri;
            }

            return new Uri(Base, uri);
        }
        private FileSystemWatcher CreateWatcher(Uri uri)
        {
            var dir = uri.ToPath();
            RhinoCode.Logger.Debug($"Directory watcher start: {dir}");

            // IncludeSubdirectories keeps its default, so only first-level entries are reported,
            // which is why nested directories need their own watchers.
            var fswatcher = new FileSystemWatcher(dir)
            {
                Filter = "*.*",
                NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName
            };
            // Changed is deliberately not attached here; SetWatcherFilters attaches it only for
            // Contents.
            fswatcher.Created += OnChanged;
            fswatcher.Renamed += OnChanged;
            fswatcher.Deleted += OnChanged;
            fswatcher.EnableRaisingEvents = true;
            return fswatcher;
        }

        private void OnChanged(object source, FileSystemEventArgs e)
        {
            Changed?.Invoke();
        }
        /// <summary>
        /// Rebuilds a watcher for every recorded URI, then applies the filter to all of them at
        /// once.
        /// </summary>
        private void ResetWatchers()
        {
            DisposeWatchers();
            foreach (var uri in _watched)
            {
                var watcher = CreateWatcher(uri);
                _watchers.Add(watcher);
            }
            SetWatcherFilters();
        }
        private void SetWatcherFilters()
        {
            foreach (var watcher in _watchers)
            {
                SetWatcherFilters(watcher);
            }
        }
        private void SetWatcherFilters(FileSystemWatcher watcher)
        {
            // Detaching first makes repeated calls safe, since removing a handler that is not
            // attached does nothing, and keeps a Contents watcher from getting a second
            // subscription.
            watcher.Changed -= OnChanged;
            watcher.NotifyFilter &= ~NotifyFilters.Size;
            watcher.NotifyFilter &= ~NotifyFilters.LastWrite;

            if (StorageEventFilter.Contents == EventsFilter)
            {
                watcher.NotifyFilter |= NotifyFilters.Size;
                watcher.NotifyFilter |= NotifyFilters.LastWrite;
                watcher.Changed += OnChanged;
            }
        }
        private void DisposeWatchers()
        {
            foreach (var watcher in _watchers)
            {
                DisposeWatcher(watcher);
            }
            // The list is cleared only after every watcher is disposed, so none is left running
            // untracked.
            _watchers.Clear();
        }
        /// <summary>
        /// Does not touch _watchers; callers remove the watcher from the list themselves.
        /// </summary>
        private void DisposeWatcher(FileSystemWatcher watcher)
        {
            RhinoCode.Logger.Debug($"Directory watcher stop: {watcher.Path}");

            watcher.EnableRaisingEvents = false;
            watcher.Changed -= OnChanged;
            watcher.Created -= OnChanged;
            watcher.Renamed -= OnChanged;
            watcher.Deleted -= OnChanged;
            watcher.Dispose();
        }
    }
}

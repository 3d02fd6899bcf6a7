/*
 * Declares a storage location identified by a Uri. It loads and stores content as StorageState
 * values, keeps its last and past states for Restore, and raises Changed events. Events and
 * EventsFilter are settable, with filters None, Uri or Contents.
 */
using System;
using System.Collections.Generic;

namespace Rhino.Runtime.Code.Storage
{
    public delegate void StorageEventHandler(IStorage storage, StorageEventArgs args);

    public enum StorageEventFilter { None, Uri, Contents }

    public enum StorageComparison { Uri, UriAndContents }

    public enum StorageEvent { Init, Load, Update, Store }

    public enum StorageChangeKind { Changed, Deleted, Loaded, Stored, Renamed, ReadOnlyChanged }

    public interface IStorage : 
        IEquatable<IStorage>, 
        IDisposable
    {
        Uri Uri { get; }
        string Title { get; }
        bool IsReadOnly { get; }
        bool IsDeleted { get; }
        bool IsExpired { get; }
        bool Events { get; set; }
        StorageEventFilter EventsFilter { get; set; }
        event StorageEventHandler Changed;
        StorageState Load();
        StorageState Store(StorageData data);
        bool TryLoad(out StorageState storageState);
        bool TryStore(StorageData data, out StorageState storageState);
        StorageState LastState { get; }
        IEnumerable<StorageState> States { get; }
        void Restore(StorageState state);
        bool TryRestore(StorageState state);
        DateTime GetLastWrite();
        /// <summary>
        /// The IEquatable Equals takes no comparison kind; this overload lets the caller choose Uri
        /// or UriAndContents.
        /// </summary>
        bool Equals(IStorage other, StorageComparison comparisonType);
    }
}

/*
 * Wraps a subclass-supplied resource (Uri, Title, LoadData, StoreData) with locking, a bounded
 * history of states and change events. Load reads through LoadData only when the last state is
 * Init or the storage is flagged expired, and otherwise returns the cached LastState. Store and
 * Restore write through StoreData. Load and Store record their state in the history through
 * RegisterState; Restore does not. Every Changed event is raised only while Events is on. Load
 * dereferences LastState before its try block, so InitState or a Store must have set it first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Runtime.Code.Storage
{
  /// <summary>
  /// Standard storage API for controlling state and managing the underlying resource.
  /// </summary>
  public abstract class Storage : IStorage
  {
    /// <summary>
    /// Gates every Changed raise in this class. It is set through the Events property and cleared
    /// by Dispose.
    /// </summary>
    protected bool m_events;
    #region Properties

    public abstract Uri Uri { get; protected set; }
    public abstract string Title { get; protected set; }
    public abstract DateTime GetLastWrite();

    protected abstract StorageData LoadData();
    protected abstract void StoreData(StorageData data);

    /// <summary>
    /// History of at most 10 states. Once it is full, each new push drops the oldest entry, so
    /// Restore can no longer reach that state.
    /// </summary>
    protected readonly LimitedStack<StorageState> m_states = new LimitedStack<StorageState>(10);

    public StorageState LastState { get; protected set; }

    public IEnumerable<StorageState> States
    {
      // Sorted by TimeStamp ascending, whatever the push order in the stack.
      get { return m_states.OrderBy(s => s.TimeStamp); }
    }

    public bool IsReadOnly { get; protected set; }

    public bool IsDeleted { get; protected set; }

    public bool IsExpired { get; protected set; }

    /// <summary>
    /// Serializes LoadData and StoreData together with the LastState and IsExpired updates in Load,
    /// Store and Restore. The events are raised after the lock is released, so handlers never run
    /// while it is held.
    /// </summary>
    protected readonly object m_ioLock = new object();

    #endregion Properties

    #region Public Methods

    public StorageState Load()
    {
      // This is the cache check. For example, after a Store, LastState.Event is Store and
      // IsExpired is false, so Load returns that state without any I/O.
      if (IsExpired || LastState.Event == StorageEvent.Init)
      {
        try
        {
          lock (m_ioLock)
          {
            // The event is Update when an expired storage is re-read, and Load on the first read
            // after Init.
            LastState = new StorageState(Uri, LoadData(), IsExpired? StorageEvent.Update : StorageEvent.Load);
            RegisterState(LastState);
            IsExpired = false;
          }

          OnStorageLoaded();
        }
        catch (Exception ex)
        {
          // Any failure, including one thrown by a Changed handler inside OnStorageLoaded, is
          // wrapped in a StorageException that names the Uri.
          throw new StorageException(string.Format("Error loading from {0}", Uri), ex);
        }
      }
      return LastState;
    }

    public StorageState Store(StorageData data)
    {
      try
      {
        lock (m_ioLock)
        {
          // The write runs first, so a failing StoreData leaves LastState and the history
          // unchanged.
          StoreData(data);
          LastState = new StorageState(Uri, data, StorageEvent.Store);
          RegisterState(LastState);
          IsExpired = false;
        }
        OnStorageStored();
        return LastState;
      }
      catch (Exception ex)
      {
        throw new StorageException(string.Format("Error storing to {0}", Uri), ex);
      }
    }

    public void Restore(StorageState state)
    {
      // Only states still in the history are accepted, matched with Equals. This check is outside
      // the try block, so TryRestore returns false for an unknown state, but Restore itself throws
      // the unwrapped StorageStateException.
      if (States.FirstOrDefault(s => s.Equals(state)) == null)
      {
        throw new StorageStateException("Unknown storage state");
      }

      try
      {
        lock (m_ioLock)
        {
          LastState = state;
          // Restore writes the old data back without adding a history entry, yet still raises the
          // Stored event.
          StoreData(state.Data);
          
        }
        OnStorageStored();
      }
      catch (Exception ex)
      {
        throw new StorageException(string.Format("Error reverting {0} to {1}", Uri, state), ex);
      }
    }

    public bool TryLoad(out StorageState storageState)
    {
      // On any failure, the out value stays null and the exception is discarded. The same pattern
      // is used by TryStore and TryRestore.
      storageState = null;
      try
      {
        storageState = Load();
        return true;
      }
      catch
      {
        // ignored
      }
      return false;
    }

    public bool TryStore(StorageData data, out StorageState storageState)
    {
      storageState = null;
      try
      {
        storageState = Store(data);
        return true;
      }
      catch
      {
        // ignored
      }
      return false;
    }

    public bool TryRestore(StorageState state)
    {
      try
      {
        Restore(state);
        return true;
      }
      catch
      {
        // ignored
      }
      return false;
    }

    #endregion Public Methods

    #region Events

    /// <inheritdoc />
    public event StorageEventHandler Changed;

    /// <summary>
    /// Protected storage changed implementation.
    /// </summary>
    /// <param name="uri">The uri that has been changed.</param>
    protected void OnStorageChanged(Uri uri)
    {
      if (!m_events) return;
      Changed?.Invoke(this, new StorageChangedEventArgs(StorageChangeKind.Changed, uri));
    }

    /// <summary>
    /// Protected storage read-only changed implementation.
    /// </summary>
    /// <param name="uri">The uri that has had its read-only value changed.</param>
    /// <param name="before">The read-only state before the change.</param>
    protected void OnStorageReadOnlyChanged(Uri uri, bool before)
    {
      if (!m_events) return;
      Changed?.Invoke(this, new StorageReadOnlyChangedEventArgs(uri, before, IsReadOnly));
    }

    /// <summary>
    /// Protected storage renamed implementation.
    /// </summary>
    /// <param name="from">The uri before the change.</param>
    /// <param name="to">The uri after the change.</param>
    protected void OnStorageRenamed(Uri from, Uri to)
    {
      if (!m_events) return;
      Changed?.Invoke(this, new StorageRenamedEventArgs(from, to));
    }

    /// <summary>
    /// Protected storage deleted implementation.
    /// </summary>
    /// <param name="uri">The uri that has been deleted.</param>
    protected void OnStorageDeleted(Uri uri)
    {
      if (!m_events) return;
      Changed?.Invoke(this, new StorageChangedEventArgs(StorageChangeKind.Deleted, uri));
    }

    #endregion Events

    #region Protected Methods

    protected void SetUriAndTitle(Uri uri)
    {
      Uri = uri;
      // Title is the unescaped last segment of the Uri. For a directory Uri, this segment keeps
      // its trailing '/'.
      Title = Uri.GetEndpointTitle();
    }

    protected void InitState(Uri uri)
    {
      // A state with the Init event forces the next Load to read through LoadData.
      LastState = StorageState.Init(uri);
    }

    public bool Events
    {
      get { return m_events; }
      set
      {
        m_events = value;
        // The hook runs on every assignment, even when the value does not change.
        if (m_events) OnEventsEnabled(); else OnEventsDisabled();
      }
    }

    /// <summary>
    /// The default filter is Contents. Dispose resets it to Uri.
    /// </summary>
    protected StorageEventFilter m_eventsfilter = StorageEventFilter.Contents;

    public StorageEventFilter EventsFilter
    {
      get { return m_eventsfilter; }
      set
      {
        m_eventsfilter = value;
        OnEventFilterChanged();
      }
    }
    protected virtual void OnEventFilterChanged() { }
    protected virtual void OnEventsEnabled() { }
    protected virtual void OnEventsDisabled() { }

    protected virtual void OnStorageLoaded()
    {
      if (!m_events) return;
      Changed?.Invoke(this, new StorageChangedEventArgs(StorageChangeKind.Loaded, Uri));
    }

    protected virtual void OnStorageStored()
    {
      if (!m_events) return;
      Changed?.Invoke(this, new StorageChangedEventArgs(StorageChangeKind.Stored, Uri));
    }

    protected virtual void RegisterState(StorageState state)
    {
      // States that are already present are not added again. If the top entry holds Data equal to
      // the new one, that entry is replaced, so a Load followed by a Store of the same data leaves
      // only the Store state.
      if (m_states.Any(s => s.Equals(state))) return;

      // check top storage state
      if (m_states.Count > 0 && m_states.Peek().Data.Equals(state.Data))
        m_states.Pop();

      m_states.Push(state);
    }

    #endregion Protected Methods

    #region Operators

    public static bool operator !=(Storage left, Storage right)
    {
      return !(left == right);
    }

    public static bool operator ==(Storage left, Storage right)
    {
      // A null left operand is handled here. Otherwise the call goes through Equals(object) and
      // Equals(IStorage), so two storages compare equal when their Uris are equal.
      return ReferenceEquals(left, null) ? 
        ReferenceEquals(right, null) : left.Equals(right);
    }

    #endregion Operators

    #region Equality

    public bool Equals(IStorage other, StorageComparison comparisonType)
    {
      if (other == null) return false;
      switch (comparisonType)
      {
        case StorageComparison.Uri:
          return Uri.Equals(other.Uri);
        case StorageComparison.UriAndContents:
          // This calls other.Load(), which may read the resource, raise events or throw
          // StorageException. The two Data values are compared with the StorageData == operator.
          return Uri.Equals(other.Uri) && LastState.Data == other.Load().Data;
        default:
          return false;
      }
    }

    public bool Equals(IStorage other)
    {
      return Equals(other, StorageComparison.Uri);
    }

    public override bool Equals(object obj)
    {
      // Any object that is not a Storage becomes null here and compares unequal.
      return Equals(obj as Storage);
    }

    public override int GetHashCode()
    {
      // The hash is based on the Uri alone, which matches the Uri-only Equals used by ==.
      return Uri.GetHashCode();
    }

    #endregion Equality

    #region IDisposable
        
    /// <inheritdoc />
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <inheritdoc />
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Turns events off so that Dispose raises no further Changed notifications.
        m_events = false;
        m_eventsfilter = StorageEventFilter.Uri;
      }
    }

    #endregion IDisposable

    #region Nested Types
    /// <summary>
    /// A stack built on a LinkedList, where Last is the top. When Count reaches Capacity, Push
    /// drops First before appending. For example, with a capacity of 10 the 11th push evicts the
    /// oldest item. Enumeration runs from oldest to newest.
    /// </summary>
    protected class LimitedStack<T> : IEnumerable<T>
    {
      protected readonly LinkedList<T> m_items = new LinkedList<T>();
      public int Count { get { return m_items.Count; } }
      public uint Capacity { get; set; }
      public LimitedStack(uint capacity)
      {
        Capacity = capacity;
      }

      public void Push(T item)
      {
        if (m_items.Count == Capacity)
        {
          m_items.RemoveFirst();
          m_items.AddLast(item);
        }
        else
        {
          m_items.AddLast(new LinkedListNode<T>(item));
        }
      }

      public T Peek()
      {
        // Peek and Pop on an empty stack return default(T) instead of throwing.
        return m_items.Count == 0 ? default(T) : m_items.Last.Value;
      }

      public T Pop()
      {
        if (m_items.Count == 0)
        {
          return default(T);
        }

        LinkedListNode<T> last = m_items.Last;
        m_items.RemoveLast();
        return last == null ? default(T) : last.Value;
      }

      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
      {
        return GetEnumerator();
      }

      public IEnumerator<T> GetEnumerator()
      {
        return m_items.GetEnumerator();
      }
    }
    #endregion
  }
}

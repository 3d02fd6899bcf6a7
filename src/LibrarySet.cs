/*
 * A set of libraries that passes each library's change notifications up to one abstract
 * OnSetChanged handler. Each library is kept in line with the set's Events flag and EventsFilter:
 * they are copied to it on subscribe, and turned off on unsubscribe. Add and Remove report a
 * single library. Set replaces the whole contents and reports one Reset, and only when the
 * combined signature changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Rhino.Runtime.Code.Serialization;


namespace Rhino.Runtime.Code
{
  public abstract class LibrarySet<TLibrary> : ISerializable, IEnumerable<TLibrary>
    where TLibrary : ILibrary
  {
    protected HashSet<TLibrary> m_libraries;
    /// <summary>
    /// Setting this unsubscribes and resubscribes every library, so the Changed handler is attached
    /// only while Events is true.
    /// </summary>
    protected bool m_events; public bool Events
    {
      get
      {
        return m_events;
      }

      set
      {
        m_events = value;

        foreach (var library in m_libraries)
          ResubscribeLibrary(library);
      }
    }

    /// <summary>
    /// The new filter is pushed straight onto every library. Libraries added later receive it in
    /// SubscribeLibrary.
    /// </summary>
    protected LibraryEventFilter m_eventsFilter; public LibraryEventFilter EventsFilter
    {
      get
      {
        return m_eventsFilter;
      }

      set
      {
        m_eventsFilter = value;

        foreach (var library in m_libraries)
          library.EventsFilter = m_eventsFilter;
      }
    }

    [DataConstructor]
    protected LibrarySet()
    {
      m_libraries = new HashSet<TLibrary>();
    }
    protected LibrarySet(IEnumerable<TLibrary> libraries)
    {
      m_libraries = new HashSet<TLibrary>(libraries);
    }
    /// <summary>
    /// The cast sends the libraries through the enumerable constructor. The event settings are
    /// copied, but the copied libraries are not subscribed to this set.
    /// </summary>
    protected LibrarySet(LibrarySet<TLibrary> librarySet):
      this((IEnumerable<TLibrary>)librarySet)
    {
      m_events = librarySet.m_events;
      m_eventsFilter = librarySet.m_eventsFilter;
    }

    public virtual bool Add(TLibrary library)
    {
      // Duplicates, as judged by the library's own equality, return false and raise no event.
      if (m_libraries.Add(library))
      {
        OnLibraryAdded(library);
        
        return true;
      }
      else
        return false;
    }

    public virtual bool Remove(TLibrary library)
    {
      if (m_libraries.Remove(library))
      {
        OnLibraryRemoved(library);
        
        return true;
      }
      else
        return false;
    }

    public virtual void Set(IEnumerable<TLibrary> libraries)
    {
      // The signature is taken before clearing, so that a Set call giving the same libraries
      // raises no event.
      var oldSignature = this.Signature;

      foreach (var library in m_libraries)
        UnsubscribeLibrary(library);

      m_libraries.Clear();

      foreach (var library in libraries)
      {
        // Libraries are subscribed directly and not through OnLibraryAdded, so a Set raises no
        // Added events.
        if (m_libraries.Add(library))
          SubscribeLibrary(library);
      }

      if (this.Signature != oldSignature)
        OnSetChanged(new EventArgs(EventArgs.Kinds.Reset, m_libraries.FirstOrDefault()));
    }

    public TLibrary Find(Uri baseUri)
    {
      return
        m_libraries.
        Where(l => l.Base == baseUri).
        FirstOrDefault();
    }

    protected virtual void OnLibraryAdded(TLibrary library)
    {
      SubscribeLibrary(library);

      OnSetChanged(new EventArgs(EventArgs.Kinds.Added, library));
    }
    protected virtual void OnLibraryRemoved(TLibrary library)
    {
      UnsubscribeLibrary(library);

      OnSetChanged(new EventArgs(EventArgs.Kinds.Removed, library));
    }
    protected virtual void OnLibraryChanged(TLibrary library)
    {
      OnSetChanged(new EventArgs(EventArgs.Kinds.Changed, library));
    }

    protected void SubscribeLibrary(TLibrary library)
    {
      library.EventsFilter = this.EventsFilter;
      library.Events = this.Events;

      if (this.Events)
        library.Changed += OnChanged;
    }

    /// <summary>
    /// Also turns the library's own events off, so a removed library stops raising events.
    /// </summary>
    protected void UnsubscribeLibrary(TLibrary library)
    {
      library.Changed -= OnChanged;
      library.Events = false;
    }

    protected void ResubscribeLibrary(TLibrary library)
    {
      UnsubscribeLibrary(library);
      SubscribeLibrary(library);
    }

    /// <summary>
    /// Gets the signature of the libraries in this set
    /// </summary>
    /// <returns>The signuature as a string</returns>
    public string Signature
    {
      get
      {
        return this.Cast<ILibrary>().ComputeSignature();
      }
    }

    private void OnChanged(ILibrary library)
    {
      // Only changes from libraries of type TLibrary are passed on. Anything else is dropped
      // quietly.
      if (library is TLibrary)
      {
        var typedLibrary = (TLibrary)library;

        OnLibraryChanged(typedLibrary);
      }
    }

    public class EventArgs : System.EventArgs
    {
      public enum Kinds { Added, Removed, Reset, Changed }

      public Kinds Kind { get; }
      public TLibrary Library { get; }

      public EventArgs(Kinds changeKind, TLibrary library)
      {
        this.Kind = changeKind;
        this.Library = library;
      }
    }

    protected abstract void OnSetChanged(EventArgs args);

    #region IEnumerable
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    public IEnumerator<TLibrary> GetEnumerator()
    {
      return m_libraries.GetEnumerator();
    }
    #endregion

    #region ISerializable
    public virtual void Read(IReader reader)
    {
      // Replaces the contents without subscribing the libraries read in, and raises no event.
      if (reader.TryReadArray<TLibrary>(out var libraries))
      {
        foreach (var library in m_libraries)
          UnsubscribeLibrary(library);

        m_libraries = new HashSet<TLibrary>(libraries);
      }
    }
    public virtual void Write(IWriter writer)
    {
      // An empty set writes nothing, so Read keeps the current libraries in that case.
      if (m_libraries.Any())
        writer.WriteArray<TLibrary>(m_libraries);
    }
    #endregion
  }
}

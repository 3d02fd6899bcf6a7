/*
 * Keeps a set of code items, each with an optional URI, and presents them as a tree of folder-like
 * paths under a root. Public reads and writes all take the same recursive write lock and then call
 * the protected Safe* helpers, which assume that lock is already held. Derived classes supply
 * CreatePath and CreateShelf to turn URIs and groups of items into their own path and shelf types.
 * Changes go through the LockAnd* helpers: they call OnCodeAdded or OnCodeRemoved for each item
 * inside the lock, and raise Changed only after the lock is released and only while Events is
 * true. Read and Write save and restore the base URI and the item set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code
{
  /// <summary>
  /// Represents a concurrent library of code.
  /// </summary>
  public abstract class Library<TShelf, TFilter, TPath, TCode> : ILibrary, ISerializable, IEquatable<ILibrary>
    where TShelf : LibraryShelf<TPath, TCode>
    where TFilter : ILibraryFilter
    where TPath : class, ILibraryPath
    where TCode : class, ICode
  {
    #region Fields

    /// <summary>
    /// The recursive policy lets a thread that already holds the write lock enter it again, so a
    /// hook such as OnCodeAdded can call GetCodes without deadlocking.
    /// </summary>
    protected readonly ReaderWriterLockSlim m_lock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
    /// <summary>
    /// Marks the top of the tree: GetPathUris always adds it, and Traverse and SafeGetCodes compare
    /// requested paths against it to take the whole-library route.
    /// </summary>
    protected readonly Uri m_rootUri = StorageExtensions.EmptyUri;
    /// <summary>
    /// Items are unique by their own equality, and LockAndAdd throws when an item is already
    /// present; constructors and ReadCodes replace the whole set.
    /// </summary>
    protected HashSet<TCode> m_codes = new HashSet<TCode>();

    #endregion Fields

    #region Properties

    /// <summary>
    /// SafeGetCodes returns only items whose LanguageSpec this spec matches, so the default Any
    /// leaves every item visible.
    /// </summary>
    public virtual LanguageSpec LanguageSpec { get; protected set; } = LanguageSpec.Any;

    /// <summary>
    /// Built on first access from m_rootUri through the derived CreatePath, then cached in
    /// _rootPath.
    /// </summary>
    protected TPath m_rootPath
    {
      get
      {
        if (_rootPath is null)
        {
          _rootPath = CreatePath(m_rootUri);
        }
        return _rootPath;
      }
    }
    TPath _rootPath;

    public Uri Base
    {
      get => _base;
      // Null falls back to RhinoCode.Base; any other value goes through ToDirectoryUri, so
      // relative paths and item URIs are resolved beneath it.
      protected set => _base = (value is null) ? RhinoCode.Base : value.ToDirectoryUri();
    }
    Uri _base = RhinoCode.Base;

    public virtual bool IsReadOnly { get; protected set; }

    #endregion Properties

    #region Constructors

    /// <summary>
    /// Used when loading: Read then fills Base and the item set.
    /// </summary>
    [DataConstructor]
    protected Library() { }

    protected Library(Uri baseUri) => Base = baseUri;

    protected Library(Uri baseUri, LanguageSpec languageSpec) : this(baseUri) => LanguageSpec = languageSpec;

    /// <summary>
    /// The collection is copied into a new set, so duplicates collapse silently here rather than
    /// throwing as LockAndAdd does.
    /// </summary>
    protected Library(Uri baseUri, IEnumerable<TCode> collection) : this(baseUri) => m_codes = new HashSet<TCode>(collection);

    protected Library(Uri baseUri, LanguageSpec languageSpec, IEnumerable<TCode> collection) : this(baseUri, languageSpec) => m_codes = new HashSet<TCode>(collection);

    #endregion Constructors

    #region ILibrary Implementation

    IEnumerable<ILibraryPath> ILibrary.GetPaths() => GetPaths();

    public virtual IEnumerable<TPath> GetPaths()
    {
      m_lock.EnterWriteLock();
      try
      {
        // The result is copied into a new collection while the lock is held, so the caller never
        // enumerates m_codes after the lock is released.
        return [.. SafeGetPaths()];
      }
      finally
      {
        if (m_lock.IsWriteLockHeld) m_lock.ExitWriteLock();
      }
    }

    IEnumerable<ICode> ILibrary.GetCodes() => GetCodes();

    public virtual IEnumerable<TCode> GetCodes()
    {
      m_lock.EnterWriteLock();
      try
      {
        return [.. SafeGetCodes()];
      }
      finally
      {
        if (m_lock.IsWriteLockHeld) m_lock.ExitWriteLock();
      }
    }

    IEnumerable<ICode> ILibrary.GetCodes(ILibraryPath path)
    {
      if (path is TPath p)
      {
        return GetCodes(p);
      }
      throw new LibraryException($"{nameof(path)} must be of type {typeof(TPath)}");
    }

    public virtual IEnumerable<TCode> GetCodes(TPath path)
    {
      // A null path is rejected before the lock is taken.
      if (path is null) throw new ArgumentNullException(nameof(path));
      m_lock.EnterWriteLock();
      try
      {
        return [.. SafeGetCodes(path)];
      }
      finally
      {
        if (m_lock.IsWriteLockHeld) m_lock.ExitWriteLock();
      }
    }

    public int Count
    {
      get => m_codes.Count;
    }

    ILibraryShelf ILibrary.Traverse() => Traverse();

    /// <summary>
    /// Builds a shelf of the root's direct children: the paths found under it and the items whose
    /// parent URI equals the root.
    /// </summary>
    public virtual TShelf Traverse()
    {
      m_lock.EnterWriteLock();
      try
      {
        var paths = SafeTraversePaths(m_rootPath).ToArray();
        var codes = SafeTraverseCodes(m_rootPath).ToArray();
        return CreateShelf(m_rootPath, paths, codes);
      }
      finally
      {
        if (m_lock.IsWriteLockHeld) m_lock.ExitWriteLock();
      }
    }

    ILibraryShelf ILibrary.Traverse(ILibraryPath path)
    {
      if (path is TPath p)
      {
        return Traverse(p);
      }
      throw new LibraryException($"{nameof(path)} must be of type {typeof(TPath)}");
    }

    public virtual TShelf Traverse(TPath path)
    {
      if (path.Uri.Equals(m_rootUri))
      {
        return Traverse(); //If root is traversed then defer to the simpler algorithm
      }
      m_lock.EnterWriteLock();
      try
      {
        // Unlike the root case, these results are sorted with the default comparer, so TPath and
        // TCode must be comparable or List.Sort throws InvalidOperationException.
        var paths = SafeTraversePaths(path).ToList();
        var codes = SafeTraverseCodes(path).ToList();
        paths.Sort();
        codes.Sort();
        return CreateShelf(path, paths, codes);
      }
      finally
      {
        if (m_lock.IsWriteLockHeld) m_lock.ExitWriteLock();
      }
    }

    /// <summary>
    /// These lookups scan the set one by one, using either item equality or Id.
    /// </summary>
    public virtual bool ContainsCode(ICode code) => InLock(() => m_codes.Any(c => c.Equals(code)));
    public virtual bool ContainsCode(Guid id) => InLock(() => m_codes.Any(c => c.Id == id));

    ICode ILibrary.FindCode(ICode code) => FindCode(code);

    public virtual TCode FindCode(ICode code) => InLock(() => m_codes.FirstOrDefault(c => c.Equals(code)));

    ICode ILibrary.FindCode(Guid id) => FindCode(id);

    public virtual TCode FindCode(Guid id) => InLock(() => m_codes.FirstOrDefault(c => c.Id == id));

    T InLock<T>(Func<T> func)
    {
      m_lock.EnterWriteLock();
      try
      {
        return func();
      }
      finally
      {
        if (m_lock.IsWriteLockHeld) m_lock.ExitWriteLock();
      }
    }

    #endregion ILibrary Implementation

    #region Event Handlers

    public event LibraryEventHandler Changed;

    public virtual bool Events
    {
      get => _events;
      set
      {
        _events = value;
        // The hooks run on every assignment, even when the value does not change.
        if (_events) OnEventsEnabled();
        else OnEventsDisabled();
      }
    }
    bool _events;

    public virtual LibraryEventFilter EventsFilter
    {
      get => _filter;
      set
      {
        _filter = value;
        OnEventsFilterChanged();
      }
    }
    LibraryEventFilter _filter;

    public virtual string Signature => ComputeSignature(this);

    /// <summary>
    /// Appends the base URI text and then each item's signature, in the order GetCodes returns
    /// them, and hashes the combined string with StorageCharData.ComputeSignature.
    /// </summary>
    public static string ComputeSignature(Library<TShelf, TFilter, TPath, TCode> library)
    {
      var signature = new StringBuilder();
      signature.Append(library.Base.ToString());
      foreach (var code in library.GetCodes())
      {
        signature.Append(code.Signature);
      }
      return StorageCharData.ComputeSignature(signature.ToString());
    }

    #endregion Event Handlers

    #region Helper Methods

    /// <summary>
    /// The hook runs inside the lock, while Changed is raised only after the lock is released. A
    /// duplicate throws LibraryCodeExistsException before Changed can be raised.
    /// </summary>
    protected void LockAndAdd(TCode code)
    {
      if (code is null) throw new ArgumentNullException(nameof(code));
      m_lock.EnterWriteLock();
      try
      {
        if (!m_codes.Add(code))
        {
          throw new LibraryCodeExistsException(code);
        }
        OnCodeAdded(code);
      }
      finally
      {
        if (m_lock.IsWriteLockHeld) m_lock.ExitWriteLock();
      }
      OnLibraryChanged();
    }

    /// <summary>
    /// The input is enumerated twice, once by Any and once by foreach. If a later item is a
    /// duplicate, the earlier items stay added and have had OnCodeAdded called, but the exception
    /// skips Changed.
    /// </summary>
    protected void LockAndAdd(IEnumerable<TCode> codes)
    {
      if (!codes.Any()) return; // do nothing
      m_lock.EnterWriteLock();
      try
      {
        foreach (var code in codes)
        {
          if (!m_codes.Add(code))
          {
            throw new LibraryCodeExistsException(code);
          }
          OnCodeAdded(code);
        }
      }
      finally
      {
        if (m_lock.IsWriteLockHeld) m_lock.ExitWriteLock();
      }
      OnLibraryChanged();
    }

    /// <summary>
    /// A missing item throws LibraryCodeMissingException carrying its Id, and no Changed is raised.
    /// </summary>
    protected void LockAndRemove(TCode code)
    {
      if (code is null) throw new ArgumentNullException(nameof(code));
      m_lock.EnterWriteLock();
      try
      {
        if (!m_codes.Remove(code))
        {
          throw new LibraryCodeMissingException(code.Id);
        }
        OnCodeRemoved(code);
      }
      finally
      {
        if (m_lock.IsWriteLockHeld) m_lock.ExitWriteLock();
      }
      OnLibraryChanged();
    }

    protected void LockAndRemove(IEnumerable<TCode> codes)
    {
      if (!codes.Any()) return; // do nothing
      m_lock.EnterWriteLock();
      try
      {
        foreach (var code in codes)
        {
          if (!m_codes.Remove(code))
          {
            throw new LibraryCodeMissingException(code.Id);
          }
          OnCodeRemoved(code);
        }
      }
      finally
      {
        if (m_lock.IsWriteLockHeld) m_lock.ExitWriteLock();
      }
      OnLibraryChanged();
    }

    protected void LockAndRemove(Guid id)
    {
      // Guid.Empty is rejected before locking. The lookup then runs through FindCode while the
      // write lock is held.
      if (id == Guid.Empty) throw new ArgumentException("id can not be empty");
      m_lock.EnterWriteLock();
      try
      {
        var code = FindCode(id);
        if (code is not null)
        {
          m_codes.Remove(code);
          OnCodeRemoved(code);
        }
        else
        {
          throw new LibraryCodeMissingException(id);
        }
      }
      finally
      {
        if (m_lock.IsWriteLockHeld) m_lock.ExitWriteLock();
      }
      OnLibraryChanged();
    }

    /// <summary>
    /// Ids are handled in order; if one is missing, the items removed before it stay removed and
    /// Changed is skipped.
    /// </summary>
    protected void LockAndRemove(IEnumerable<Guid> ids)
    {
      if (!ids.Any()) return; // do nothing
      m_lock.EnterWriteLock();
      try
      {
        foreach (var id in ids)
        {
          var code = FindCode(id);
          if (code is not null)
          {
            m_codes.Remove(code);
            OnCodeRemoved(code);
          }
          else
          {
            throw new LibraryCodeMissingException(id);
          }
        }
      }
      finally
      {
        if (m_lock.IsWriteLockHeld) m_lock.ExitWriteLock();
      }
      OnLibraryChanged();
    }

    protected void LockAndClear()
    {
      m_lock.EnterWriteLock();
      try
      {
        // Each item gets OnCodeRemoved before the set is emptied, and Changed is raised even when
        // the library was already empty.
        foreach (var code in m_codes)
        {
          OnCodeRemoved(code);
        }
        m_codes.Clear();
      }
      finally
      {
        if (m_lock.IsWriteLockHeld) m_lock.ExitWriteLock();
      }
      OnLibraryChanged();
    }

    protected virtual void OnCodeAdded(TCode code) { }
    protected virtual void OnCodeRemoved(TCode code) { }
    /// <summary>
    /// Returns the root plus the parent URI of every item that has one. Parents under Base are
    /// relative; the others stay absolute.
    /// </summary>
    protected virtual IEnumerable<TPath> SafeGetPaths() => GetPathUris().Select(u => CreatePath(u));
    protected virtual IEnumerable<TCode> SafeGetCodes() => m_codes.Where(c => LanguageSpec.Matches(c.LanguageSpec));

    protected virtual IEnumerable<TCode> SafeGetCodes(TPath path)
    {
      if (path.Uri.Equals(m_rootUri))
      {
        return SafeGetCodes(); // If root is requested, then defer to the simpler method
      }
      var pathUri = path.Uri;
      if (path.Uri.IsAbsoluteUri is false) // The path may or may not actually be relative, we need to add the library base
      {
        pathUri = new Uri(this.Base, path.Uri); // We need to always make it absolute though on this level, codes always have absolute URIs
      }
      return SafeGetCodes().Where(c => c.Uri != null).Where(c => pathUri.IsBaseOf(c.Uri));
    }

    protected virtual IEnumerable<TPath> SafeTraversePaths(TPath path)
    {
      // Takes every known parent URI except the path itself, passes it through GetBaseUri against
      // the path, drops empty results and removes duplicates before creating path objects.
      return GetPathUris(path.Uri)
        .Select(u => u.GetBaseUri(path.Uri)) // Get base UI relative to the current path
        .Where(u => !StorageExtensions.EmptyUri.Equals(u))   // Exclude the path itself
        .ToHashSet()      // Make sure there aren't any dupes
        .Select(u => CreatePath(u)); // Shouldn't require any more validity checks
    }

    protected virtual IEnumerable<TCode> SafeTraverseCodes(TPath path)
    {
      // Matches direct children only: an item's parent, taken from GetCodeUri, must equal the path
      // URI exactly. SafeGetCodes(path) also returns deeper items.
      return SafeGetCodes().Where(c => GetCodeUri(c).GetParentUri().Equals(path.Uri));
    }

    protected abstract TPath CreatePath(Uri uri);

    protected abstract TShelf CreateShelf(TPath path, IEnumerable<TPath> paths, IEnumerable<TCode> codes);

    protected virtual void OnEventsFilterChanged()
    {
      //Do nothing by default, use if you want to support filters for your event changed events...
    }

    protected virtual void OnEventsEnabled()
    {
      //Do nothing by default, use if you want to support event changed events...
    }

    protected virtual void OnEventsDisabled()
    {
      //Do nothing by default, use if you want to support event changed events...
    }

    /// <summary>
    /// EventsFilter is not consulted here; Changed fires for every change while Events is true.
    /// </summary>
    protected virtual void OnLibraryChanged()
    {
      if (_events)
      {
        Changed?.Invoke(this);
      }
    }

    /// <summary>
    /// Reads m_codes directly, so callers must already hold the lock. excludeUri can remove the
    /// root as well, which is how a traversal leaves out its own path.
    /// </summary>
    IEnumerable<Uri> GetPathUris(Uri excludeUri = null) //null is equivalent to root
    {
      var set = new HashSet<Uri> { m_rootUri }; //Ensure root is always included

      foreach (var code in m_codes)
      {
        var uri = code.Uri;
        if (uri is null)
        {
          continue; // Skip codes with no URI
        }
        var baseUri = uri.GetParentUri();

        if (Base.IsBaseOf(baseUri))
        {
          set.Add(Base.GetRelativeUri(baseUri));
        }
        else
        {
          set.Add(baseUri);
        }
      }
      if (excludeUri is not null)
      {
        set.Remove(excludeUri);
      }
      return set;
    }

    Uri GetCodeUri(TCode code)
    {
      if (code.Uri is null)
      {
        // An item without a URI is placed by a relative URI made from its Title, so it still takes
        // part in traversal.
        return new Uri(code.Title, UriKind.Relative); // Return a relative URI if uri is null
      }
      else if (code.Uri.IsAbsoluteUri)
      {
        if (this.Base.IsBaseOf(code.Uri))
        {
          return Base.GetRelativeUri(code.Uri);
        }
        else
        {
          return code.Uri;
        }
      }
      else
      {
        return code.Uri;
      }
    }

    #endregion Helper Methods

    #region Equality

    /// <summary>
    /// Two libraries are equal when their Base URIs are equal, whatever items they hold;
    /// GetHashCode follows the same rule.
    /// </summary>
    public bool Equals(ILibrary other)
    {
      if (other is null) return false;
      return this.Base.Equals(other.Base);
    }

    public override bool Equals(object obj) => Equals(obj as ILibrary);
    public override int GetHashCode() => Base.GetHashCode();

    #endregion Equality

    #region Serialization

    /// <summary>
    /// Reads in the same order and with the same names that Write uses.
    /// </summary>
    public virtual void Read(IReader reader)
    {
      ReadBase(reader, "base");
      ReadCodes(reader, "codes");
    }

    protected void ReadBase(IReader reader, string name)
    {
      Base = reader.ReadUri(name);
    }

    protected void ReadCodes(IReader reader, string name)
    {
      var codes = reader.ReadArray<TCode>(name);
      // Replaces the set without taking the lock and without calling hooks or raising Changed.
      m_codes = new HashSet<TCode>(codes);
    }

    public virtual void Write(IWriter writer)
    {
      WriteBase(writer, "base");
      WriteCodes(writer, "codes");
    }

    protected void WriteBase(IWriter writer, string name)
    {
      writer.WriteUri(name, Base);
    }

    protected void WriteCodes(IWriter writer, string name)
    {
      writer.WriteArray(name, m_codes);
    }

    #endregion Serialization
  }
}

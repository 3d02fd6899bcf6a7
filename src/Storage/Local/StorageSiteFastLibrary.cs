/*
 * Tracks which paths of a lazily loaded local library are still unexpanded. m_queuedPaths holds
 * those paths and starts with the root. Expand runs the subclass's SafeExpand and then dequeues
 * the path, while Reduce requeues the path and then runs SafeReduce. Path queries append the
 * queued paths to the base results. Each operation runs under the write lock of m_lock, and any
 * library change resets the library to the root with no codes.
 */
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
  public abstract class StorageSiteFastLibrary<TShelf, TFilter, TPath, TCode> : FastLibrary<TShelf, TFilter, TPath, TCode>, IStorageSiteFastLibrary 
    where TShelf : LibraryShelf<TPath, TCode>
    where TFilter : ILibraryFilter
    where TPath : class, ILibraryPath
    where TCode : Template
  {
    protected bool m_enumerateHidden;
    /// <summary>
    /// A path counts as expanded exactly when it is absent from this set.
    /// </summary>
    protected readonly HashSet<TPath> m_queuedPaths = new HashSet<TPath>();
    protected abstract TCode CreateEntry(Uri path);

    public bool EnumerateHidden
    {
      get => m_enumerateHidden;
      set
      {
        // Setting the same value does nothing; a real change calls OnLibraryChanged, which drops
        // all loaded entries.
        if (value == m_enumerateHidden) return;
        m_enumerateHidden = value;
        OnLibraryChanged();
      }
    }

    /// <summary>
    /// Queues the root, so a newly created library reports its root as not expanded.
    /// </summary>
    [DataConstructor]
    protected StorageSiteFastLibrary() { m_queuedPaths.Add(m_rootPath); }

    protected StorageSiteFastLibrary(Uri baseUri) : this(baseUri, LanguageSpec.Any)
    {
      if (!baseUri.IsFile)
        throw new System.ArgumentException("baseUri must be a local directory uri");

      m_queuedPaths.Add(m_rootPath);
    }
    protected StorageSiteFastLibrary(Uri baseUri, LanguageSpec langSpec) : base(baseUri, langSpec)
    {
      if (!baseUri.IsFile)
        throw new System.ArgumentException("baseUri must be a local directory uri");

      m_queuedPaths.Add(m_rootPath);
    }

    /// <summary>
    /// Check if a path is already expanded
    /// </summary>
    public override bool IsExpanded(TPath path)
    {
      m_lock.EnterWriteLock();
      try
      {
        return !m_queuedPaths.Contains(path);
      }
      finally
      {
        if (m_lock.IsWriteLockHeld)
          m_lock.ExitWriteLock();
      }
    }

    /// <summary>
    /// Expand a specified path
    /// </summary>
    public override void Expand(TPath path)
    {
      m_lock.EnterWriteLock();
      try
      {
        SafeExpand(path);

        // The path is dequeued only after SafeExpand returns, so a path whose expansion throws
        // stays queued.
        if (m_queuedPaths.Contains(path))
          m_queuedPaths.Remove(path);
      }
      finally
      {
        if (m_lock.IsWriteLockHeld)
          m_lock.ExitWriteLock();
      }
    }
    /// <summary>
    /// Expand a specified path
    /// </summary>
    public override void Expand(TPath path, TFilter filter)
    {
      m_lock.EnterWriteLock();
      try
      {
        // Re-expanding with a filter reduces first, so entries loaded under an earlier filter do
        // not remain; the queued set is not changed here.
        SafeReduce(path);
        SafeExpand(path, filter);
      }
      finally
      {
        if (m_lock.IsWriteLockHeld)
          m_lock.ExitWriteLock();
      }
    }

    protected abstract void SafeExpand(TPath path);
    protected abstract void SafeExpand(TPath path, TFilter filter);
    protected abstract void SafeReduce(TPath path);

    /// <summary>
    /// Reduce a specified path
    /// </summary>
    public override void Reduce(TPath path)
    {
      m_lock.EnterWriteLock();
      try
      {
        // The path is queued before SafeReduce runs, so it counts as unexpanded even if SafeReduce
        // throws.
        m_queuedPaths.Add(path);

        SafeReduce(path);
      }
      finally
      {
        if (m_lock.IsWriteLockHeld)
          m_lock.ExitWriteLock();
      }
    }

    protected override IEnumerable<TPath> SafeGetPaths()
    {
      foreach (var value in base.SafeGetPaths())
        yield return value;

      // Queued paths are listed with the loaded ones so that unexpanded subdirectories still
      // appear; the root is left out.
      foreach (var item in m_queuedPaths.Where(p => !p.IsRoot))
        yield return item;
    }
    protected override IEnumerable<TPath> SafeTraversePaths(TPath path)
    {
      foreach (var value in base.SafeTraversePaths(path))
        yield return value;

      foreach (var item in m_queuedPaths.Where(p => !p.IsRoot && path.IsParentOf(p)))
        yield return item;
    }

    protected void ClearEntries()
    {
      m_lock.EnterWriteLock();
      try
      {
        m_queuedPaths.Clear();
        m_queuedPaths.Add(m_rootPath);
        m_codes.Clear();
      }
      finally
      {
        if (m_lock.IsWriteLockHeld)
          m_lock.ExitWriteLock();
      }
    }

    protected override void OnLibraryChanged()
    {
      // Clearing happens before base.OnLibraryChanged, so whatever the base runs sees the reset
      // state.
      ClearEntries();
      base.OnLibraryChanged();
    }
  }
}

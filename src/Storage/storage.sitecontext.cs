/*
 * Base for a site context tied to a UI parent of type TParent. The parent is supplied at
 * construction and kept for subclasses, which implement prompt-driven load, store and path
 * selection, optionally with filters. Dispose calls the virtual Dispose(bool), which does nothing
 * here.
 */
using Rhino.Runtime.Code.Storage;
using System;
using System.Collections.Generic;

namespace Rhino.Runtime.Code.Storage
{
  public abstract class StorageSiteContext<TParent> : IStorageSiteContext
  {
    /// <summary>
    /// The parent is not null-checked and is only held for subclasses.
    /// </summary>
    protected TParent m_parent;

    protected StorageSiteContext(TParent parent)
    {
      m_parent = parent;
    }

    /// <inheritdoc />
    public abstract IStorage Load(string prompt);
    /// <inheritdoc />
    public abstract IStorage Load(IStorageFilter filter, string prompt);
    /// <inheritdoc />
    public abstract IStorage Load(IEnumerable<IStorageFilter> filters, string prompt);
    /// <inheritdoc />
    public abstract IEnumerable<IStorage> LoadMany(string prompt);
    /// <inheritdoc />
    public abstract IEnumerable<IStorage> LoadMany(IStorageFilter filter, string prompt);
    /// <inheritdoc />
    public abstract IEnumerable<IStorage> LoadMany(IEnumerable<IStorageFilter> filters, string prompt);
    /// <inheritdoc />
    public abstract IStorage Store(string prompt, string title);
    /// <inheritdoc />
    public abstract IStorage Store(IStorageFilter filter, string prompt, string title);
    /// <inheritdoc />
    public abstract IStorage Store(IEnumerable<IStorageFilter> filters, string prompt, string title);

    /// <inheritdoc />
    public abstract Uri GetPath(string prompt);

    #region IDisposable
    
    /// <inheritdoc />
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <inheritdoc />
    protected virtual void Dispose(bool disposing)
    {}

    #endregion IDisposable
  }
}

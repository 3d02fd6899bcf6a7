using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;

namespace Rhino.Runtime.Code.Registry {
  public abstract class DictionaryRegistryQuery<TItem, TItemId, TItemSpec, TRegistryQuery>
  : IRegistryQuery<TItem, TItemSpec, TRegistryQuery>
  where TItemId : TItemSpec
  where TItemSpec : RegistrySpec
  where TRegistryQuery : IRegistryQuery<TItem, TItemSpec, TRegistryQuery> {
    protected readonly IDictionary<TItemId, TItem> m_registry;

    #region Constructors
    protected DictionaryRegistryQuery() {
      m_registry = new Dictionary<TItemId, TItem>();
    }

    protected DictionaryRegistryQuery(IDictionary<TItemId, TItem> registry) {
      m_registry = new Dictionary<TItemId, TItem>(registry);
    }
    #endregion
    #region Interface: IRegistryQuery2
    /// <inheritdoc />
    public virtual TItem OfIdentity(TItemId id) {
      if (null == id)
        throw new ArgumentNullException("id");

      TItem value;
      if (m_registry.TryGetValue(id, out value))
        return value;
      return default(TItem);
    }

    /// <inheritdoc />
    public int Count {
      get { return m_registry.Keys.Count; }
    }

    public bool Contains(TItem target) {
      return m_registry.Values.Contains(target);
    }

    /// <inheritdoc />
    public bool Contains(TItemId targetId) {
      return m_registry.Keys.Contains(targetId);
    }

    /// <inheritdoc />
    public bool Contains<TTargetType>()
    where TTargetType : TItem {
      return m_registry.Values.OfType<TTargetType>().Any();
    }

    /// <inheritdoc />
    public virtual IEnumerable<TItem> Query() {
      return m_registry.Values.AsEnumerable<TItem>();
    }

    /// <inheritdoc />
    public abstract TRegistryQuery OfType<T>();

    /// <inheritdoc />
    public abstract TRegistryQuery WherePasses(TItemSpec query);

    /// <inheritdoc />
    public abstract TRegistryQuery Where(Func<TItem, bool> filter);
    #endregion
    #region Delegate: ItemRegistered
    protected virtual void OnRegistered(TItem item) {
      if (null != Registered)
        Registered(item);
    }

    /// <inheritdoc />
    public event ItemRegisterd<TItem> Registered;
    #endregion
    #region Interface: IEnumerable<TItem>
    /// <summary>
    /// Returns an enumerator that iterates through the collection.
    /// </summary>
    /// <returns>
    /// A System.Collections.IEnumerator object that can be used to iterate through
    /// the collection.
    /// </returns>
    IEnumerator IEnumerable.GetEnumerator() {
      return GetEnumerator();
    }
    #endregion
    #region Interface: IEnumerator<T>
    /// <summary>
    /// Returns an enumerator that iterates through the collection of registered items.
    /// </summary>
    /// <returns>
    /// A System.Collections.Generic.IEnumerator of registered items
    /// that can be used to iterate through the collection.
    /// </returns>
    public virtual IEnumerator<TItem> GetEnumerator() {
      return m_registry.Values.GetEnumerator();
    }
    #endregion
  }
}

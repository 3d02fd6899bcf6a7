/*
 * Adds latest-version lookup to a dictionary-backed registry whose keys carry versions.
 * QueryLatest scans every key for the highest version, and the spec overload first narrows the
 * entries through WherePasses.
 */
using System;
using System.Collections.Generic;

namespace Rhino.Runtime.Code.Registry {
  public abstract class DictionaryRegistryVersionedQuery<TItem, TItemId, TItemSpec, TRegistryQuery>
  : DictionaryRegistryQuery<TItem, TItemId, TItemSpec, TRegistryQuery>,
    IRegistryVersionedQuery<TItem, TItemSpec, TRegistryQuery>
  where TItemId : TItemSpec
  where TItemSpec : RegistryVersionedSpec
  where TRegistryQuery : IRegistryVersionedQuery<TItem, TItemSpec, TRegistryQuery> {
    #region Constructors
    protected DictionaryRegistryVersionedQuery()
    { }

    protected DictionaryRegistryVersionedQuery(IDictionary<TItemId, TItem> registry)
    : base(registry)
    { }
    #endregion
    #region Interface: IRegistryVersionedQuery2
    /// <inheritdoc />
    public virtual TItem QueryLatest() {
      var max = new Version();
      var latest = default(TItemId);

      foreach (var id in m_registry.Keys) {
        var version = id.Version.ToVersion();
        // Because the test is >=, a later key with an equal version replaces an earlier one. For
        // example, keys at 1.2 and 1.10 give 1.10, since Version compares each part as a number.
        if (version >= max) {
          max = version;
          latest = id;
        }
      }
      // This is null when no key was picked, as with an empty registry, and then default(TItem) is
      // returned.
      if (null == latest)
        return default(TItem);
      return m_registry[latest];
    }

    /// <inheritdoc />
    public virtual TItem QueryLatest(TItemSpec spec) {
      // The subclass's WherePasses builds the filtered query, and the highest version is picked
      // only among what remains.
      return WherePasses(spec).QueryLatest();
    }
    #endregion
  }
}

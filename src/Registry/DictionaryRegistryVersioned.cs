/*
 * Versioned counterpart of the root-flagged registry, built over a base whose keys carry versions.
 * The same root rule holds: built empty means root, and built from a dictionary means not root.
 */
using System.Collections.Generic;

namespace Rhino.Runtime.Code.Registry {
  public abstract class DictionaryRegistryVersioned<TItem, TItemId, TItemSpec, TRegistryQuery>
  : DictionaryRegistryVersionedQuery<TItem, TItemId, TItemSpec, TRegistryQuery>,
    IRegistryVersionedQuery<TItem, TItemSpec, TRegistryQuery>
  where TItemId : TItemSpec
  where TItemSpec : RegistryVersionedSpec
  where TRegistryQuery : IRegistryVersionedQuery<TItem, TItemSpec, TRegistryQuery> {
    protected readonly bool m_isRoot;

    #region Constructors
    protected DictionaryRegistryVersioned() {
      m_isRoot = true;
    }

    /// <summary>
    /// The query base copies registry into its own dictionary, so this registry holds a snapshot of
    /// the entries passed in.
    /// </summary>
    protected DictionaryRegistryVersioned(IDictionary<TItemId, TItem> registry)
    : base(registry) {
      m_isRoot = false;
    }
    #endregion
  }
}

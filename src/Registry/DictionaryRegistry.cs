/*
 * Tracks whether a dictionary-backed registry is a root: one built empty is a root, and one built
 * from an existing dictionary of entries is not.
 */
#region Usings

using System.Collections.Generic;

#endregion

namespace Rhino.Runtime.Code.Registry {
  public abstract class DictionaryRegistry<TItem, TItemId, TItemSpec, TRegistryQuery>
  : DictionaryRegistryQuery<TItem, TItemId, TItemSpec, TRegistryQuery>,
    IRegistry<TItem, TItemId, TItemSpec, TRegistryQuery>
  where TItemId : TItemSpec
  where TItemSpec : RegistrySpec
  where TRegistryQuery : IRegistryQuery<TItem, TItemSpec, TRegistryQuery> {
    protected readonly bool m_isRoot;

    #region Constructors
    protected DictionaryRegistry() {
      m_isRoot = true;
    }

    /// <summary>
    /// The base copies registry into a new dictionary, so later changes to either one stay
    /// separate.
    /// </summary>
    protected DictionaryRegistry(IDictionary<TItemId, TItem> registry)
    : base(registry) {
      m_isRoot = false;
    }
    #endregion
  }
}

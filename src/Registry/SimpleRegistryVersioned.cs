/*
 * Adds registration to the versioned dictionary registry. Subclasses implement Register, and
 * TryRegister calls it, reporting a duplicate through its return value rather than through an
 * exception.
 */
using System.Collections.Generic;

namespace Rhino.Runtime.Code.Registry {
  public abstract class SimpleRegistryVersioned<TItem, TItemId, TItemSpec, TRegistryQuery>
  : DictionaryRegistryVersioned<TItem, TItemId, TItemSpec, TRegistryQuery>
  where TItemId : TItemSpec
  where TItemSpec : RegistryVersionedSpec
  where TRegistryQuery : IRegistryVersionedQuery<TItem, TItemSpec, TRegistryQuery> {
    #region Constructors
    protected SimpleRegistryVersioned()
    { }

    protected SimpleRegistryVersioned(IDictionary<TItemId, TItem> registry)
    : base(registry)
    { }
    #endregion
    #region Strict: IRegistryComponentVersionedCollection2
    /// <inheritdoc />
    public abstract void Register(TItem target);

    /// <inheritdoc />
    public bool TryRegister(TItem target) {
      // Only AlreadyRegisteredException is caught here, so other failures thrown by Register still
      // propagate to the caller.
      try {
        Register(target);
        return true;
      } catch (AlreadyRegisteredException) {
        return false;
      }
    }
    #endregion
  }
}

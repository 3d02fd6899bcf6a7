/*
 * Gives a dictionary-backed registry a registration entry point. Subclasses supply Register, and
 * TryRegister wraps it so that an already-registered item returns false instead of throwing.
 */
using System.Collections.Generic;

namespace Rhino.Runtime.Code.Registry {
  public abstract class SimpleRegistry<TItem, TItemId, TItemSpec, TRegistry>
  : DictionaryRegistry<TItem, TItemId, TItemSpec, TRegistry>
  where TItemId : TItemSpec
  where TItemSpec : RegistrySpec
  where TRegistry : IRegistry<TItem, TItemId, TItemSpec, TRegistry> {
    #region Constructors
    protected SimpleRegistry()
    { }

    protected SimpleRegistry(IDictionary<TItemId, TItem> registry)
    : base(registry)
    { }
    #endregion
    #region Interface: ISimpleRegistry2
    /// <inheritdoc />
    public abstract void Register(TItem target);

    /// <inheritdoc />
    public bool TryRegister(TItem target) {
      // Only AlreadyRegisteredException is turned into false. Any other exception from Register
      // still reaches the caller.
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

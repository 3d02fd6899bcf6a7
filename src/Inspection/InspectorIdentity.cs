/*
 * Identifies an inspector by a taxonomy string, which is converted to a registry taxonomy before
 * EnsureSpecific is called on the resulting taxon. A private parameterless constructor marked with
 * DataConstructor is available for deserialization.
 */
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Serialization;

#nullable enable

namespace Rhino.Runtime.Code.Inspection;

public sealed class InspectorIdentity : InspectorSpec
{
  #region Construction

  [DataConstructor]
  private InspectorIdentity()
  {
  }

  public InspectorIdentity(string taxonomy)
  : base((RegistrySpec.SpecTaxonomy)taxonomy)
  {
    Taxon.EnsureSpecific();
  }

  #endregion
}

using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Storage
{
  public class StorageSiteSpec : RegistrySpec
  {
    public static StorageSiteSpec Any { get; } = new StorageSiteSpec();

    public static bool TryParse(string spec, out StorageSiteSpec storageSiteSpec)
    {
      storageSiteSpec = null;
      if (RegistrySpec.TryParse(spec, out RegistrySpec.SpecTaxonomy taxonomy))
        {
          storageSiteSpec = new StorageSiteSpec(taxonomy);
          return true;
        }
      return false;
    }

    /// <summary>
    ///   Creates a new wildcard <see cref="StorageSiteSpec" />
    /// </summary>
    [DataConstructor]
    protected StorageSiteSpec()
    {
    }

    /// <summary>
    ///   Creates a new <see cref="StorageSiteSpec" />
    /// </summary>
    /// <param name="taxonomy"> A sequence of <see cref="IRegistryTaxon" /> that describes the taxon </param>
    public StorageSiteSpec(RegistrySpec.SpecTaxonomy taxonomy) : base(taxonomy)
    {
    }

    /// <summary>
    ///   Creates a new <see cref="StorageSiteSpec" />
    /// </summary>
    /// <param name="taxonomy"> A sequence of strings that describes the taxon </param>
    public StorageSiteSpec(string taxonomy) : base(taxonomy)
    {
    }

    public override string ToString()
    {
      return Taxon.Id;
    }
  }
}

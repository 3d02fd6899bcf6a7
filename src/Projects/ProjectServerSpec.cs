using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Projects {
  /// <summary>
  /// The ProjectServeRSpecification is used by a Project Server Registry to locate and match
  /// other ProjectServers that support the specific language versions and configurations of
  /// the library.
  /// </summary>
  public class ProjectServerSpec : RegistrySpec {
    /// <summary>
    /// The singular and defaultProject Server Specification, this accepts any type of
    /// Project Server, regardless of all other their settings.
    /// </summary>
    public static ProjectServerSpec Any { get; } = new ProjectServerSpec();

    /// <summary>
    /// Tries to parse Registry Specification.
    /// </summary>
    public static bool TryParse(string spec, out ProjectServerSpec ProjectServerSpec) {
      ProjectServerSpec = null;

      RegistrySpec.SpecTaxonomy v;
      if (RegistrySpec.TryParse(spec, out v))
      {
        ProjectServerSpec = new ProjectServerSpec(v);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Only used for serializaiton, and shouldn't be instantiated on its own.
    /// </summary>
    [DataConstructor]
    protected ProjectServerSpec() : base() { }

    /// <summary>
    /// Initializes the Registry Specification with a value.
    /// </summary>
    public ProjectServerSpec(RegistrySpec.SpecTaxonomy taxonomy) : base(taxonomy) { }

    /// <summary>
    /// Initializes the Registry Specification with a value.
    /// </summary>
    public ProjectServerSpec(string taxonomy) : base((RegistrySpec.SpecTaxonomy)taxonomy) { }

    public override string ToString() {
      return Taxon.Id;
    }
  }
}

/*
 * Selects parameter converters by taxonomy on top of the shared registry spec; Any is an instance
 * built with the parameterless constructor.
 */
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Execution
{
  public class ParamConverterSpec : RegistrySpec
  {
    public static ParamConverterSpec Any { get; } = new ParamConverterSpec();

    public static bool TryParse(string spec, out ParamConverterSpec paramConvSpec)
    {
      paramConvSpec = null;
      // Parses into a taxonomy first; on failure the out value stays null and false is returned.
      if (TryParse(spec, out SpecTaxonomy taxonomy))
      {
        paramConvSpec = new ParamConverterSpec(taxonomy);
        return true;
      }
      return false;
    }

    [DataConstructor]
    protected ParamConverterSpec() : base() { }

    public ParamConverterSpec(SpecTaxonomy taxonomy) : base(taxonomy) { }

    public ParamConverterSpec(string taxonomy) : base(taxonomy) { }

    public override string ToString() => Taxon.Id;
  }
}

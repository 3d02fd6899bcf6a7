/*
 * Selects inspectors by taxonomy, parsing text through the RegistrySpec rules, with Any built by
 * the parameterless constructor.
 */
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Inspection
{
	public class InspectorSpec : RegistrySpec
	{
		public static InspectorSpec Any { get; } = new InspectorSpec();

		public static bool TryParse(string spec, out InspectorSpec inspectorSpec)
		{
			inspectorSpec = null;

			// Returns false with a null spec when the base parser rejects the text.
			if (RegistrySpec.TryParse(spec, out RegistrySpec.SpecTaxonomy specTaxonomy))
			{
				inspectorSpec = new InspectorSpec(specTaxonomy);
				return true;
			}

			return false;
		}

		[DataConstructor]
		protected InspectorSpec()
		{ }

		public InspectorSpec(RegistrySpec.SpecTaxonomy taxonomy)
			: base(taxonomy)
		{ }

		/// <summary>
		/// Converts the string explicitly to a SpecTaxonomy.
		/// </summary>
		public InspectorSpec(string taxonomy)
			: base((RegistrySpec.SpecTaxonomy)taxonomy)
		{ }
	}
}

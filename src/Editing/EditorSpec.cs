/*
 * Describes an editor by taxonomy alone, as a thin layer over the registry specification type.
 * TryParse hands string parsing to RegistrySpec.TryParse and wraps the taxonomy it returns. Any is
 * one shared instance built by the parameterless constructor.
 */
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Editing
{
  /// <summary>
  /// An editor specification that represents general information about an editor.
  /// </summary>
  public class EditorSpec : RegistrySpec
  {
    /// <summary>
    /// Gets a null specification.
    /// </summary>
    public static EditorSpec Any { get; } = new EditorSpec();

    /// <summary>
    /// Tries to parse a specification string.
    /// </summary>
    public static bool TryParse(string spec, out EditorSpec editorSpec)
    {
      // Set first so that callers see null whenever parsing fails.
      editorSpec = null;
      if (!RegistrySpec.TryParse(spec, out SpecTaxonomy taxonomy))
        return false;

      // Always produces a plain EditorSpec, never a subclass.
      editorSpec = new EditorSpec(taxonomy);
      return true;
    }

    /// <summary>
    /// Required for deserializing reconstruction.
    /// </summary>
    [DataConstructor]
    protected EditorSpec() {}

    /// <summary>
    /// Creates a new specification.
    /// </summary>
    public EditorSpec(SpecTaxonomy taxonomy) : base(taxonomy) {}

    /// <summary>
    /// Creates a new specification.
    /// </summary>
    public EditorSpec(string taxonomy) : base(taxonomy) {}

    public override string ToString() => Taxon.Id;
  }
}

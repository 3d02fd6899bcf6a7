/*
 * A taxonomy and version query used to filter platforms, built on RegistryVersionedSpec.
 */
using System;
using System.Linq;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Platform
{
  public class PlatformSpec : RegistryVersionedSpec
  {
    /// <summary>
    /// Built with the parameterless constructor, so it carries whatever default taxonomy and
    /// version the base sets.
    /// </summary>
    public static PlatformSpec Any { get; } = new();

    /// <summary>
    /// Returns false with a null spec when the base parser rejects the string. Otherwise it wraps
    /// the parsed taxonomy and version.
    /// </summary>
    public static bool TryParse(string spec, out PlatformSpec platformSpec)
    {
      platformSpec = null;

      if (!TryParse(spec, out var taxonomy, out var version))
        return false;

      platformSpec = new PlatformSpec(taxonomy, version);
      return true;
    }

    #region Constructors

    [DataConstructor]
    protected PlatformSpec() : base() { }

    public PlatformSpec(SpecTaxonomy taxonomy, SpecVersion version) : base(taxonomy, version) { }
    public PlatformSpec(SpecTaxonomy taxonomy, Version version) : base(taxonomy, version) { }

    /// <summary>
    /// A taxonomy alone accepts any version.
    /// </summary>
    public PlatformSpec(string taxonomy) : this(taxonomy, SpecVersion.Any) { }
    public PlatformSpec(string taxonomy, SpecVersion version) : this((SpecTaxonomy)taxonomy, version) { }
    public PlatformSpec(string taxonomy, Version version) : base(taxonomy, version) { }
    public PlatformSpec(string taxonomy, string version) : this((SpecTaxonomy)taxonomy, (SpecVersion)version) { }
    #endregion
  }
}

/*
 * Identifies a platform by names, description and domain on top of a taxonomy and version spec,
 * and derives a base URI from the domain. Equality adds the four text fields to the base
 * comparison, while hashing uses the base alone.
 */
using System;

using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Platform {
  /// <summary>
  /// The PlatformIdentity identifies a platform by its names, description,
  /// domain, taxonomy and version.
  /// </summary>
  public class PlatformIdentity : PlatformSpec, IEquatable<PlatformIdentity> {
    public static bool operator !=(PlatformIdentity left, PlatformIdentity right) {
      return !(left == right);
    }

    /// <summary>
    /// Two nulls are equal, a null left with a non-null right is unequal, and a non-null left
    /// defers to Equals.
    /// </summary>
    public static bool operator ==(
      PlatformIdentity left,
      PlatformIdentity right) {
      if (ReferenceEquals(left, null)) { return ReferenceEquals(right, null); }
      return left.Equals(right);
    }

    /// <summary>
    /// Name, shortName, description and domain each throw when null or empty; the taxonomy string
    /// is cast and the version wrapped before those checks run.
    /// </summary>
    public PlatformIdentity(string name, string shortName,
      string description, string domain, string taxonomy, Version version)
      : base((RegistrySpec.SpecTaxonomy)taxonomy, new RegistryVersionedSpec.SpecVersion(version)) {

      if(string.IsNullOrEmpty(name)) {
        throw new ArgumentNullException("name");
      }

      if (string.IsNullOrEmpty(shortName)) {
        throw new ArgumentNullException("shortName");
      }

      if(string.IsNullOrEmpty(description)) {
        throw new ArgumentNullException("description");
      }

      if(string.IsNullOrEmpty(domain)) {
        throw new ArgumentNullException("domain");
      }

      Name = name;
      ShortName = shortName;
      Description = description;
      Domain = domain;
      // Appends the domain and ".platform/" to RhinoCode.Base, so domain "docs" yields a URI
      // ending in "docs.platform/".
      Base = new Uri(string.Format("{0}{1}.platform/", RhinoCode.Base, domain));

      Taxon.EnsureSpecific();
      Version.EnsureSpecific();
    }

    /// <summary>
    /// Only used for serializaiton, and shouldn't be instantiated on its own.
    /// </summary>
    [DataConstructor]
    protected PlatformIdentity() : base() { }

    #region Identification

    public string Name { get; }

    public string ShortName { get; }

    public string Description { get; }

    public string Domain { get; }

    public Uri Base { get; }
    #endregion

    #region Equality

    public bool Equals(PlatformIdentity other) {
      // The object cast avoids calling back into the overloaded == operator.
      if ((object)other == null) { return false; }
      if (ReferenceEquals(this, other)) { return true; }

      return Name == other.Name && ShortName == other.ShortName &&
        Description == other.Description && Domain == other.Domain &&
        base.Equals(other);
    }

    public override bool Equals(object obj) {
      return Equals(obj as PlatformIdentity);
    }

    /// <summary>
    /// This stays consistent with Equals, since equal identities also have equal base parts.
    /// </summary>
    public override int GetHashCode() {
      return base.GetHashCode();
    }

    #endregion

    public override string ToString() {
      return string.Format("{0} @ {1} ({2})", Name, Version, Taxon.Id);
    }
  }
}

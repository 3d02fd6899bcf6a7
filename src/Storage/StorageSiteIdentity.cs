using System;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Storage
{
  /// <summary>
  ///   A Composable Storage Site Identity that can be used to locate a <see cref="IStorageSite" />.
  /// </summary>
  public sealed class StorageSiteIdentity : StorageSiteSpec
  {
    public string Name { get; }

    /// <summary>
    ///   Creates a new <see cref="StorageSiteIdentity" />
    /// </summary>
    [DataConstructor]
    private StorageSiteIdentity()
    {
    }

    ///<summary>
    ///   Creates a new <see cref="StorageSiteIdentity" />
    ///</summary>
    ///<exception cref="ArgumentNullException">Thrown if the <paramref name="name" /> is empty.</exception>
    public StorageSiteIdentity(string name, string taxonomy) : base(taxonomy)
    {
      if (string.IsNullOrEmpty(name)) throw new ArgumentNullException(nameof(name));
      Name = name;
      Taxon.EnsureSpecific();
    }

    public static bool operator !=(StorageSiteIdentity left, StorageSiteIdentity right)
    {
      return !(left == right);
    }

    public static bool operator ==(StorageSiteIdentity left, StorageSiteIdentity right)
    {
      if (left is null) return right is null;

      return left.Equals(right);
    }

    /// <inheritdoc />
    public bool Equals(StorageSiteIdentity other)
    {
      if (other is null) return false;
      if (ReferenceEquals(this, other)) return true;
      return Name == other.Name && base.Equals(other);
    }

    /// <inheritdoc />
    public override bool Equals(object obj)
    {
      return Equals(obj as StorageSiteIdentity);
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    /// <inheritdoc />
    public override string ToString()
    {
      return Name + " (" + Taxon.Id + ")";
    }
  }
}

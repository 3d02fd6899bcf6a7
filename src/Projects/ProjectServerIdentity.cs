using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Serialization;
using System;

namespace Rhino.Runtime.Code.Projects
{
  /// <summary>
  /// Represents a server identity by name and node in a code cloud.
  /// </summary>
  public sealed class ProjectServerIdentity : ProjectServerSpec
  {
    /// <summary>
    /// Gets the server name of the identity.
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// Initializes an empty identity for serialization.
    /// </summary>
    [DataConstructor]
    private ProjectServerIdentity() { }

    public ProjectServerIdentity(string name, string taxonomy) : base(taxonomy)
    {
      if (string.IsNullOrEmpty(name))
        throw new ArgumentNullException(nameof(name));
      Name = name;
      Taxon.EnsureSpecific();
    }

    /// <inheritdoc/>
    public static bool operator !=(ProjectServerIdentity left, ProjectServerIdentity right) => !(left == right);

    /// <inheritdoc/>
    public static bool operator ==(ProjectServerIdentity left, ProjectServerIdentity right)
    {
      if (left is null)
        return right is null;
      return left.Equals(right);
    }

    /// <inheritdoc/>
    public bool Equals(ProjectServerIdentity other)
    {
      if (other is null)
        return false;
      if (ReferenceEquals(this, other))
        return true;
      return Name == other.Name && base.Equals(other);
    }

    /// <inheritdoc/>
    public override bool Equals(object obj) => Equals(obj as ProjectServerIdentity);

    /// <inheritdoc/>
    public override int GetHashCode() => base.GetHashCode();

    /// <inheritdoc/>
    public override string ToString() => Name + " (" + Taxon.Id + ")";
  }
}

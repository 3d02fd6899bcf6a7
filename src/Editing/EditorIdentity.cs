/*
 * Names one particular editor by adding a required human-readable name to an editor specification
 * whose taxonomy is handled by the base class. The constructor rejects a missing name first and
 * only then calls Taxon.EnsureSpecific. Equality requires an identical name and base equality,
 * while the hash code comes from the base alone. ToString renders the name followed by Taxon.Id in
 * parentheses.
 */
using System;

using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Editing
{
  /// <summary>
  /// An editor specification that identifies a specific editor.
  /// </summary>
  public sealed class EditorIdentity : EditorSpec
  {
    /// <summary>
    /// Gets the name of the editor.
    /// </summary>
    public string Name { get; }
    
    /// <summary>
    /// Required for deserializing reconstruction.
    /// </summary>
    [DataConstructor]
    EditorIdentity() { }

    /// <summary>
    /// Creates a new instance of the <see cref="EditorIdentity"/> class.
    /// </summary>
    /// <param name="name">Human-readable name.</param>
    /// <param name="taxonomy">Specific taxonomy.</param>
    /// <exception cref="ArgumentNullException">Thrown when <paramref name="name"/> is <c>null</c> or an empty string.</exception>
    public EditorIdentity(string name, string taxonomy)
      : base(taxonomy)
    {
      // An empty string is treated like null and also raises ArgumentNullException, so every
      // identity built here has a non-empty Name.
      if (string.IsNullOrEmpty(name)) { throw new ArgumentNullException(nameof(name)); }

      Name = name;
      // Runs only after the name check has passed and the base constructor has taken the taxonomy.
      Taxon.EnsureSpecific();
    }

    public override string ToString() => $"{Name} ({Taxon.Id})";

    #region equatable

    /// <summary>
    /// Determine whether these <see cref="EditorIdentity"/> objects are equal.
    /// </summary>
    /// <param name="other">The other object to compare against.</param>
    public bool Equals(EditorIdentity other)
    {
      if (other is null) { return false; }
      if (ReferenceEquals(this, other)) { return true; }

      // Name is compared ordinally and case-sensitively, so "Editor" and "editor" are different
      // identities even when the base parts match.
      return string.Equals(Name, other.Name) &&
             base.Equals(other);
    }
    
    /// <summary>
    /// Determine whether the given objects is equal to this object.
    /// </summary>
    /// <param name="obj">The object to compare with this object.</param>
    /// <returns>True if equal, otherwise false.</returns>
    public override bool Equals(object obj)
    {
      return Equals(obj as EditorIdentity);
    }

    /// <summary>
    /// Compute the hash code of this instance.
    /// </summary>
    /// <returns>Hash code of this instance.</returns>
    public override int GetHashCode()
    {
      // Name is left out of the hash, so identities that differ only by name share a hash code and
      // are told apart by Equals.
      return base.GetHashCode();
    }

    /// <summary>
    /// Determine whether these <see cref="EditorIdentity"/> objects are equal.
    /// </summary>
    public static bool operator ==(EditorIdentity left, EditorIdentity right)
    {
      // Two nulls compare equal, and a null left side with a non-null right side is unequal.
      // Otherwise Equals handles a null right side.
      if (left is null) { return right is null; }
      return left.Equals(right);
    }

    /// <summary>
    /// Determine whether these <see cref="EditorIdentity"/> objects are not equal.
    /// </summary>
    public static bool operator !=(EditorIdentity left, EditorIdentity right) => !(left == right);

    #endregion
  }
}

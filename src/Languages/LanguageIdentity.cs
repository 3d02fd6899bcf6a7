/*
 * Represents a concrete language identity, made of a non-empty name plus a specific taxonomy and
 * version. Identities compare by value: name and base spec must both match, so two separately
 * built identities can be equal.
 */
using System;

using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Languages;

public sealed class LanguageIdentity : LanguageSpec, IEquatable<LanguageIdentity>
{
    public string Name { get; }
    [DataConstructor]
    private LanguageIdentity() { }
	/// <summary>
	/// Null and empty names both throw. The inherited taxon and version are then passed through
	/// EnsureSpecific.
	/// </summary>
	public LanguageIdentity(string name, string taxonomy, Version version) : base(taxonomy, new RegistryVersionedSpec.SpecVersion(version))
	{
		if (string.IsNullOrEmpty(name))
        {
            throw new ArgumentNullException(nameof(name));
        }
		Name = name;
        Taxon.EnsureSpecific();
        Version.EnsureSpecific();
	}
    public static bool operator !=(LanguageIdentity left, LanguageIdentity right) => !(left == right);
    public static bool operator ==(LanguageIdentity left, LanguageIdentity right)
    {
        if (left is null)
        {
            return right is null;
        }
        return left.Equals(right);
    }
    public bool Equals(LanguageIdentity other)
    {
        if (other is null)
        {
            return false;
        }
        if (ReferenceEquals(this, other))
        {
            return true;
        }
        return Name == other.Name && base.Equals((RegistryVersionedSpec)other);
    }
    public override bool Equals(object obj) => Equals(obj as LanguageIdentity);
    /// <summary>
    /// Hashing only the base spec keeps equal identities on equal hashes. Identities that differ
    /// only by name share a hash but remain unequal.
    /// </summary>
    public override int GetHashCode() => base.GetHashCode();
    public override string ToString() => $"{Name} {Version} ({Taxon.Id})";
}

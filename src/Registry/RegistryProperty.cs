using System;

namespace Rhino.Runtime.Code.Registry {
  public abstract class RegistryProperty<TPart>
    : IEquatable<RegistryProperty<TPart>>, IComparable<RegistryProperty<TPart>>, IComparable
    where TPart : IEquatable<TPart>, IComparable<TPart> {
    /// <summary>
    /// Gets wildcard character.
    /// </summary>
    public const char CHAR_WILDCARD = '*';

    /// <summary>
    /// Gets separator character.
    /// </summary>
    public const char CHAR_SEPARATOR = '.';
    protected const string STR_WILDCARD = "*";

    protected readonly uint m_partCount;
    protected readonly TPart m_partAny;
    protected readonly TPart[] m_parts;

    protected abstract int CompareParts(TPart left, TPart right);

    #region Constructors
    public string Id { get; protected set; }

    protected RegistryProperty(uint partCount, TPart any) {
      m_partCount = partCount;
      m_partAny = any;

      m_parts = new TPart[m_partCount];
      for (var i = 0; i < m_partCount; i++)
        m_parts[i] = m_partAny;
    }

    protected RegistryProperty(uint partCount, TPart any, params TPart[] parts) {
      m_partCount = partCount;
      m_partAny = any;

      m_parts = new TPart[m_partCount];
      for (var i = 0; i < m_partCount; i++) {
        if(i < parts.Length)
          m_parts[i] = parts[i];
        else
          m_parts[i] = m_partAny;
      }
    }
    #endregion
    #region Operators
    /// <summary>
    /// Test two <see cref="RegistryProperty{T}"/>s for inequality.
    /// </summary>
    /// <param name="left">An object instance.</param>
    /// <param name="right">An object instance.</param>
    /// <returns>True if the two objects are not equal; otherwise False.</returns>
    public static bool operator !=(RegistryProperty<TPart> left, RegistryProperty<TPart> right) {
      return !(left == right);
    }

    /// <summary>
    /// Test two <see cref="RegistryProperty{T}"/>s for equality.
    /// </summary>
    /// <param name="left">An object instance.</param>
    /// <param name="right">An object instance.</param>
    /// <returns>True if the two objects are equal; otherwise False.</returns>
    public static bool operator ==(RegistryProperty<TPart> left, RegistryProperty<TPart> right) {
      if (ReferenceEquals(left, null))
        return ReferenceEquals(right, null);
      return left.Equals(right);
    }

    /// <summary>
    /// Returns true if the left <see cref="RegistryProperty{T}"/> is more 'Specific'
    /// than the right <see cref="RegistryProperty{T}"/>; otherwise false.
    /// </summary>
    /// <param name="left">An object instance.</param>
    /// <param name="right">An object instance.</param>
    /// <returns>True if the left object is more 'Specific' then the right object; otherwise False.</returns>
    public static bool operator >(RegistryProperty<TPart> left, RegistryProperty<TPart> right) {
      if (null == right)
        return null != left;
      return null != left && left.CompareTo(right) > 0;
    }

    /// <summary>
    /// Returns true if the left <see cref="RegistryProperty{T}"/> is more 'General'
    /// than the right <see cref="RegistryProperty{T}"/>; otherwise false.
    /// </summary>
    /// <param name="left">An object instance.</param>
    /// <param name="right">An object instance.</param>
    /// <returns>True if the left object is more 'General' then the right object; otherwise False.</returns>
    public static bool operator <(RegistryProperty<TPart> left, RegistryProperty<TPart> right) {
      if (null == left)
        return null != right;
      return null != right && left.CompareTo(right) < 0;
    }

    /// <summary>
    /// Returns true if the left <see cref="RegistryProperty{T}"/> is either 'Specific' or 'Equal'
    /// to the right <see cref="RegistryProperty{T}"/>; otherwise false.
    /// </summary>
    /// <param name="left">An object instance.</param>
    /// <param name="right">An object instance.</param>
    /// <returns>True if the left object is not 'General' then the right object; otherwise False.</returns>
    public static bool operator >=(RegistryProperty<TPart> left, RegistryProperty<TPart> right) {
      if (null == right) return true;
      return left > right || left == right;
    }

    /// <summary>
    /// Returns true if the left <see cref="RegistryProperty{T}"/> is either 'General' or 'Equal'
    /// to the right <see cref="RegistryProperty{T}"/>; otherwise false.
    /// </summary>
    /// <param name="left">An object instance.</param>
    /// <param name="right">An object instance.</param>
    /// <returns>True if the left object is not 'Specific' then the right object; otherwise False.</returns>
    public static bool operator <=(RegistryProperty<TPart> left, RegistryProperty<TPart> right) {
      if (null == left) return true;
      return left < right || left == right;
    }
    #endregion
    #region Methods

    /// <summary>
    /// Determines if this <see cref="RegistryProperty{T}">filter</see> matches.
    /// </summary>
    /// <param name="other">Other filter</param>
    /// <returns>True if the <see cref="RegistryProperty{T}"/>s match; otherwise false.</returns>
    public virtual bool Matches(RegistryProperty<TPart> other) {
      if (null == other)
        return false;

      if (m_parts.Length != other.m_parts.Length)
        return false;

      for (var i = 0; i < m_partCount; i++) {
        var left = m_parts[i];
        // RHS isn't important if LHS doesn't care about this field
        if (0 != CompareParts(left, m_partAny))
          if (0 != CompareParts(left, other.m_parts[i]))
            return false;
      }
      return true;
    }

    /// <summary>Determines the ordering of the specified <see cref="object"/> in relation to this instance.</summary>
    /// <param name="other">The object to compare.</param>
    /// <returns>
    /// Returns a signed number indicating the relative values of this instance and the <paramref name="other" /> parameter.
    /// </returns>
    /// <exception cref="System.ArgumentException">
    /// Thrown when the comparable instance is not compatible with the current object.
    /// </exception>
    public virtual int CompareTo(RegistryProperty<TPart> other) {
      // a non-general, non matching left side instance is always greater
      if (null == other)
        return 1;

      if (Equals(other))
        return 0;

      for (var i = 0; i < m_partCount; i++) {
        var left = m_parts[i];

        // a non-general, non matching left side instance is always greater
        if (0 != CompareParts(left, m_partAny)) {
          // a general, matching right side takes precedence
          if (0 == CompareParts(other.m_parts[i], m_partAny))
            return 1;
        }

        var order = CompareParts(left, other.m_parts[i]);
        // lhs is 'greater' if lhs matters and rhs doesn't
        if (0 != order) {
          return order;
        }
      }
      return 0;
    }

    /// <summary>Determines the ordering of the specified <see cref="object"/> in relation to this instance.</summary>
    /// <param name="obj">The object to compare.</param>
    /// <returns>
    /// Returns a signed number indicating the relative values of this instance and the <paramref name="obj" /> parameter.
    /// </returns>
    /// <exception cref="System.ArgumentException">
    /// Thrown when the comparable instance is not compatible with the current object.
    /// </exception>
    public virtual int CompareTo(object obj) {
      return CompareTo(obj as RegistryProperty<TPart>);
    }

    /// <summary>
    /// Determines whether the specified <see cref="RegistryProperty{T}">property</see> is equal.
    /// </summary>
    /// <returns>
    /// true if the specified <see cref="RegistryProperty{T}">property</see> is equal to the
    /// current <see cref="RegistryProperty{T}">property</see>; otherwise, false.
    /// </returns>
    /// <param name="other">The <see cref="RegistryProperty{T}">property</see> to compare to the
    /// current <see cref="RegistryProperty{T}">property</see>.</param>
    public virtual bool Equals(RegistryProperty<TPart> other) {
      if (null == other)
        return false;
      return Id == other.Id;
    }

    /// <summary>
    /// Determines whether the specified <see cref="object"/> is equal.
    /// </summary>
    /// <returns>
    /// true if the specified <see cref="object"/> is equal to the current <see cref="RegistryProperty{T}">property</see>;
    /// otherwise, false.
    /// </returns>
    /// <param name="obj">The <see cref="object"/> to compare to the current <see cref="RegistryProperty{T}">property</see>.</param>
    public override bool Equals(object obj) {
      return Equals(obj as RegistryProperty<TPart>);
    }

    /// <summary>
    /// Serves as a hash function for the current <see cref="RegistryProperty{T}">property</see>.
    /// </summary>
    /// <returns>
    /// A hash code for the current <see cref="RegistryProperty{T}">property</see>.
    /// </returns>
    public override int GetHashCode() {
      return Id.GetHashCode();
    }

    /// <summary>
    /// Provides the text representation of this registry property.
    /// </summary>
    /// <returns>
    /// A text representation of this instance.
    /// </returns>
    public override string ToString() {
      return Id;
    }
    #endregion
  }
}

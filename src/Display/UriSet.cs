/*
 * Pairs a light-theme and a dark-theme URI, both defaulting to StorageExtensions.EmptyUri, and
 * returns one of them by appearance. HasUri checks the text of each side. Equality and hashing
 * rely on Uri's own Equals and GetHashCode. Serialization follows ImageSet: an absent key leaves a
 * side unchanged, and a side that is null or EmptyUri is not written.
 */
using System;

using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Display
{
  /// <summary>
  /// A set of light and dark uris.
  /// </summary>
  public class UriSet : IEquatable<UriSet>, ISerializable
  {
    /// <summary>
    /// Gets an empty resource set.
    /// </summary>
    public static UriSet Empty { get; } = new UriSet();

    /// <summary>
    /// Gets whether the set has uris.
    /// </summary>
    public bool HasUri => !string.IsNullOrWhiteSpace(Light?.ToString()) || !string.IsNullOrWhiteSpace(Dark?.ToString());

    /// <summary>
    /// Gets the uri for light theme.
    /// </summary>
    public Uri Light { get; protected set; } = StorageExtensions.EmptyUri;

    /// <summary>
    /// Gets the uri for dark theme.
    /// </summary>
    public Uri Dark { get; protected set; } = StorageExtensions.EmptyUri;

    /// <summary>
    /// Required for deserializing reconstruction.
    /// </summary>
    [DataConstructor]
    protected UriSet() { }

    /// <summary>
    /// Creates a new uri set.
    /// </summary>
    public UriSet(Uri light, Uri dark)
    {
      // Both arguments are stored as given.
      Light = light;
      Dark = dark;
    }

    /// <summary>
    /// Gets the uri that corresponds with the appearance.
    /// </summary>
    public Uri GetUri(Appearance appearance)
    {
      switch (appearance)
      {
        case Appearance.Light:
          return Light;

        case Appearance.Dark:
          return Dark;
      }

      // Any appearance other than Light or Dark falls back to the light URI.
      return Light;
    }

    #region equatable

    public static bool operator ==(UriSet left, UriSet right)
    {
      if (left is null) { return right is null; }
      return left.Equals(right);
    }

    public static bool operator !=(UriSet left, UriSet right) => !(left == right);

    public bool Equals(UriSet other)
    {
      if (other is null) { return false; }

      // Each side is compared with Uri.Equals, and a set never equals null.
      return Equals(Light, other.Light) &&
             Equals(Dark, other.Dark);
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as UriSet);
    }

    public override int GetHashCode()
    {
      unchecked
      {
        int hash = 17;
        // Combined the same way as in ImageSet: (391 + light hash) * 23 + dark hash, with overflow
        // wrapping.
        hash = (hash * 23) + (Light?.GetHashCode() ?? 0);
        hash = (hash * 23) + (Dark?.GetHashCode() ?? 0);

        return hash;
      }
    }

    #endregion

    #region serialization

    public virtual void Read(IReader reader)
    {
      // Each side is read independently, so data holding only "dark" keeps the current light URI.
      if (reader.TryReadUri("light", out var light))
      {
        Light = light;
      }

      if (reader.TryReadUri("dark", out var dark))
      {
        Dark = dark;
      }
    }

    public virtual void Write(IWriter writer)
    {
      // Write only with contents
      if (Light != null && Light != StorageExtensions.EmptyUri)
      {
        // Uri's equality operator compares values, so a separately built URI equal to EmptyUri is
        // skipped as well.
        writer.WriteUri("light", Light);
      }

      if (Dark != null && Dark != StorageExtensions.EmptyUri)
      {
        writer.WriteUri("dark", Dark);
      }
    }

    #endregion
  }
}

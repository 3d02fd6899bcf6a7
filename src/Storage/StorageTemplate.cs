/*
 * Refers to a storage by URI and title; equality and hashing use the URI alone, compared
 * ordinally, so two templates with the same URI and different titles are equal.
 */
using System;

namespace Rhino.Runtime.Code.Storage
{
  public struct StorageTemplate : IStorageTemplate, IEquatable<IStorageTemplate>
  {
    public string Uri { get; set; }

    public string Title { get; set; }

    public static bool operator ==(StorageTemplate left, StorageTemplate right)
    {
      return left.Equals(right);
    }

    public static bool operator !=(StorageTemplate left, StorageTemplate right)
    {
      return !left.Equals(right);
    }

    public bool Equals(IStorageTemplate other)
    {
      if (other is null) return false;
      return string.Equals(Uri, other.Uri, StringComparison.Ordinal);
    }

    public override bool Equals(object obj)
    {
      if (obj is null) return false;
      if (obj is IStorageTemplate template)
        return Equals(template);
      return base.Equals(obj);
    }

    public override int GetHashCode()
    {
      // A null Uri hashes to 0, and two null Uris compare equal.
      return Uri?.GetHashCode() ?? 0;
    }
  }
}

/*
 * Holds an optional appearance for a storage site and supports merging themes with operators. An
 * unset Appearance means no preference, which is what Empty holds. The | and + operators let the
 * right side win where it is set, & keeps only what both sides agree on, and - keeps what the left
 * side has that differs from the right. Only a set appearance is written, and reading leaves it
 * unset when the key is absent.
 */
using System;

using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Storage
{
  public struct StorageSiteTheme: IEquatable<StorageSiteTheme>, ISerializable
  {
    public static StorageSiteTheme Empty { get; } = new StorageSiteTheme();

    public Appearance? Appearance { get; set; }

    public StorageSiteTheme(StorageSiteTheme options)
    {
      this.Appearance = options.Appearance;
    }

    public static bool operator ==(StorageSiteTheme l, StorageSiteTheme r) => l.Equals(r);

    public static bool operator !=(StorageSiteTheme l, StorageSiteTheme r) => !l.Equals(r);

    public static StorageSiteTheme operator +(StorageSiteTheme l, StorageSiteTheme r) => l | r;

    /// <summary>
    /// If both sides carry the same appearance, the result is left unset. Otherwise the left
    /// appearance is kept, even when the left is unset.
    /// </summary>
    public static StorageSiteTheme operator -(StorageSiteTheme l, StorageSiteTheme r)
    {
      var combined = new StorageSiteTheme();
      combined.Appearance = r.Appearance == l.Appearance ? combined.Appearance : l.Appearance;
      return combined;
    }

    public static StorageSiteTheme operator &(StorageSiteTheme l, StorageSiteTheme r)
    {
      var combined = new StorageSiteTheme();
      combined.Appearance = r.Appearance == l.Appearance ? l.Appearance : combined.Appearance;
      return combined;
    }

    /// <summary>
    /// The right value wins when it is set. For example, a set left and an unset right give the
    /// left value.
    /// </summary>
    public static StorageSiteTheme operator |(StorageSiteTheme l, StorageSiteTheme r)
    {
      var combined = new StorageSiteTheme();
      combined.Appearance = r.Appearance ?? l.Appearance;
      return combined;
    }

    /// <summary>
    /// Equality is decided by comparing Appearance, with unset equal only to unset.
    /// </summary>
    public bool Equals(StorageSiteTheme other)
    {
      return this.Appearance == other.Appearance;
    }

    public override bool Equals(object obj)
    {
      return obj is StorageSiteTheme theme && this.Equals(theme);
    }

    public override int GetHashCode()
    {
      unchecked
      {
        return 17 * 23 + this.Appearance.GetHashCode();
      }
    }

    public void Read(IReader reader)
    {
      if (reader.TryReadEnum<Appearance>("appearance", out var appearance))
        this.Appearance = appearance;
    }

    public void Write(IWriter writer)
    {
      if (this.Appearance.HasValue)
        writer.WriteEnum("appearance", this.Appearance.Value);
    }
  }
}

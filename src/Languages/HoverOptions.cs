/*
 * Holds hover options as a struct with no instance fields. The set-style operators (+, -, &, |, ^)
 * each return a fresh default instance, and equality is decided by comparing hash codes. Reading
 * and writing through the serializer touch no data, so an instance round-trips as an empty record.
 */
using System;
using Rhino.Runtime.Code.Serialization;

#nullable enable

namespace Rhino.Runtime.Code.Languages;

public struct HoverOptions : IEquatable<HoverOptions>, ISerializable
{
  #region Statics

  public static HoverOptions Empty { get; } = new();

  #endregion


  #region Construction

  public HoverOptions(HoverOptions options)
  {
  }

  #endregion


  #region Operators

  public static bool operator ==(HoverOptions l, HoverOptions r)
    => l.Equals(r);

  public static bool operator !=(HoverOptions l, HoverOptions r)
    => !l.Equals(r);

  /// <summary>
  /// + is defined through |, so adding and combining options follow one path.
  /// </summary>
  public static HoverOptions operator +(HoverOptions l, HoverOptions r)
    => l | r;

  public static HoverOptions operator -(HoverOptions l, HoverOptions r)
  {
    var res = new HoverOptions();
    return res;
  }

  public static HoverOptions operator &(HoverOptions l, HoverOptions r)
  {
    var res = new HoverOptions();
    return res;
  }

  public static HoverOptions operator |(HoverOptions l, HoverOptions r)
  {
    var res = new HoverOptions();
    return res;
  }

  public static HoverOptions operator ^(HoverOptions l, HoverOptions r)
  {
    var res = new HoverOptions();
    return res;
  }

  #endregion


  #region Members

  public bool Equals(HoverOptions other)
  {
    // Both hash codes come from the base ValueType implementation, because GetHashCode is not
    // customized here.
    return GetHashCode() == other.GetHashCode();
  }

  public override bool Equals(object? obj)
  {
    if (obj is HoverOptions other)
    {
      return Equals(other);
    }

    return false;
  }

  public override int GetHashCode()
    => base.GetHashCode();

  #endregion


  #region IReadWrite

  public void Read(IReader reader)
  {
  }

  public void Write(IWriter writer)
  {
  }

  #endregion
}

/*
 * Stores a color as four bytes laid out explicitly in alpha, red, green, blue order, which is the
 * same order the byte array constructor accepts and GetData returns. A color can be built from
 * separate channels, from a four-byte array or by copy. Equality compares all four channels, and
 * the hash folds them in the same order. Transparent has no initializer, so it is the default
 * value with every channel zero. Serialization writes each channel under its own key and reads
 * back only the keys present. ToHex, unlike the byte order, puts alpha last as "#RRGGBBAA".
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Display
{
  /// <summary>
  /// A basic ARGB color structure.
  /// </summary>
  [StructLayout(LayoutKind.Explicit, Size = 4, CharSet = CharSet.Ansi)]
  public struct Color : IEquatable<Color>, ISerializable
  {
    /// <summary>
    /// Represents a totally clear (empty) color.
    /// </summary>
    public static Color Transparent { get; }

    /// <summary>
    /// Gets the number of bytes held by this structure.
    /// </summary>
    public static int DataSize => 4;

    /// <summary>
    /// Gets the alpha level.
    /// </summary>
    [field: FieldOffset(0)]
    public byte Alpha { get; private set; }

    /// <summary>
    /// Gets the red level.
    /// </summary>
    [field: FieldOffset(1)]
    public byte Red { get; private set; }

    /// <summary>
    /// Gets the green level.
    /// </summary>
    [field: FieldOffset(2)]
    public byte Green { get; private set; }

    /// <summary>
    /// Gets the blue level.
    /// </summary>
    [field: FieldOffset(3)]
    public byte Blue { get; private set; }

    /// <summary>
    /// Create a new Color.
    /// </summary>
    /// <param name="alpha">The alpha value.</param>
    /// <param name="red">The red value.</param>
    /// <param name="green">The green value.</param>
    /// <param name="blue">The blue value.</param>
    public Color(byte alpha, byte red, byte green, byte blue)
    {
      Alpha = alpha;
      Red = red;
      Green = green;
      Blue = blue;
    }

    /// <summary>
    /// Create a new Color from an array of bytes.
    /// </summary>
    /// <param name="bytes">Color bytes in the order of alpha, red, green, then blue.</param>
    public Color(byte[] bytes)
    {
      // Any length other than exactly four, an empty array included, throws before any channel is
      // set. A null array fails on the Length access instead.
      if (bytes.Length != DataSize)
      {
        throw new ArgumentException($"{nameof(bytes)} must be {DataSize} bytes");
      }

      // Index 0 is alpha, so new Color(new byte[] { 255, 16, 32, 48 }) is opaque with red 16,
      // green 32 and blue 48, and its ToHex is "#102030FF".
      Alpha = bytes[0];
      Red = bytes[1];
      Green = bytes[2];
      Blue = bytes[3];
    }

    /// <summary>
    /// Create a new Color as a copy.
    /// </summary>
    /// <param name="color">Color to copy.</param>
    public Color(Color color)
    {
      Alpha = color.Alpha;
      Red = color.Red;
      Green = color.Green;
      Blue = color.Blue;
    }

    /// <summary>
    /// Returns color data as a byte array.
    /// </summary>
    public byte[] GetData()
    {
      // Each call returns a new array, so changing it never alters the color. The order matches
      // the byte[] constructor, so the two round-trip.
      var bytes = new[]{ Alpha, Red, Green, Blue };
      var array = new byte[DataSize];
      Buffer.BlockCopy(bytes, 0, array, 0, DataSize);
      return array;
    }

    /// <summary>
    /// Convert color to a standard hex value that can be used to display in the UI.
    /// </summary>
    public string ToHex() => string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}{3:X2}", Red, Green, Blue, Alpha);

    #region equatable

    /// <summary>
    /// Determine whether these <see cref="Color"/> objects are equal.
    /// </summary>
    public static bool operator ==(Color l, Color r) => l.Equals(r);

    /// <summary>
    /// Determine whether these <see cref="Color"/> objects are not equal.
    /// </summary>
    public static bool operator !=(Color l, Color r) => !l.Equals(r);

    /// <summary>
    /// Determine whether these <see cref="Color"/> objects are equal.
    /// </summary>
    public bool Equals(Color other) => Alpha == other.Alpha && Red == other.Red && Green == other.Green && Blue == other.Blue;

    /// <summary>
    /// Determine whether the given objects is equal to this object.
    /// </summary>
    /// <param name="obj">The object to compare with this object.</param>
    /// <returns>Returns <c>true</c> if equal, otherwise <c>false</c>.</returns>
    public override bool Equals(object obj)
    {
      // Non-Color objects, null included, are unequal. A boxed Color is unboxed and compared
      // channel by channel.
      if (obj is Color color) { return Equals(color); }
      return false;
    }

    /// <summary>
    /// Compute the hash code of this instance.
    /// </summary>
    /// <returns>Hash code of this instance.</returns>
    public override int GetHashCode()
    {
      unchecked
      {
        // Byte hash codes equal their values. For opaque black (alpha 255, other channels 0) the
        // steps give 17*23+255=646, then 14858, 341734 and finally 7859882.
        int hash = 17;
        hash = (hash * 23) + Alpha.GetHashCode();
        hash = (hash * 23) + Red.GetHashCode();
        hash = (hash * 23) + Green.GetHashCode();
        hash = (hash * 23) + Blue.GetHashCode();

        return hash;
      }
    }

    /// <summary>
    /// To String
    /// </summary>
    public override string ToString() => $"{base.ToString()} [A:{Alpha} R:{Red} G:{Green} B:{Blue}]";

    #endregion

    #region serialization

    public void Read(IReader reader)
    {
      // Each channel is optional in the data. An absent key leaves that channel as it was, which
      // is 0 on a default color.
      if (reader.TryReadByte("alpha", out var alpha))
      {
        Alpha = alpha;
      }

      if (reader.TryReadByte("red", out var red))
      {
        Red = red;
      }

      if (reader.TryReadByte("green", out var green))
      {
        Green = green;
      }

      if (reader.TryReadByte("blue", out var blue))
      {
        Blue = blue;
      }
    }

    public void Write(IWriter writer)
    {
      // All four channels are always written, so reading this output sets every channel.
      writer.WriteByte("alpha", Alpha);
      writer.WriteByte("red", Red);
      writer.WriteByte("green", Green);
      writer.WriteByte("blue", Blue);
    }

    #endregion
  }
}

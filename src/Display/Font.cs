/*
 * Describes text styling by a family name, a positive size and an optional free-form style string.
 * The main constructor checks family and size, while the copy constructor and Read assign values
 * without checks. Equality compares all three values exactly, but the hash uses the family alone.
 * Serialization requires family and size; style is written only when IsStyled and is read only
 * when present.
 */
using System;
using System.Runtime.InteropServices;

using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Display
{
  /// <summary>
  /// Defines the styling of text.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
  public struct Font : IEquatable<Font>, ISerializable
  {
    /// <summary>
    /// Gets the empty font.
    /// </summary>
    public static Font Empty { get; }

    /// <summary>
    /// Gets the name of the family.
    /// </summary>
    public string Family { get; private set; }

    /// <summary>
    /// Gets the size.
    /// </summary>
    public float Size { get; private set; }

    /// <summary>
    /// Gets the styling.
    /// </summary>
    public string Style { get; private set; }

    /// <summary>
    /// Gets whether font has an assigned style.
    /// </summary>
    public bool IsStyled => !string.IsNullOrWhiteSpace(Style);

    /// <summary>
    /// Creates a new instance of the <see cref="Font"/> structure.
    /// </summary>
    public Font(string family, float size)
      : this(family, size, string.Empty) {}

    /// <summary>
    /// Creates a new instance of the <see cref="Font"/> structure.
    /// </summary>
    public Font(string family, float size, string style)
    {
      // An empty family also raises ArgumentNullException.
      if (string.IsNullOrEmpty(family)) throw new ArgumentNullException(nameof(family));
      // Negative sizes are rejected as well as zero, so any font built here has a size above 0.
      if (size <= 0) throw new ArgumentException($"{nameof(size)} can not be zero");

      Family = family;
      Size = size;
      // Style is stored as given and may be null. IsStyled treats null, empty and whitespace-only
      // styles alike as unstyled.
      Style = style;
    }

    /// <summary>
    /// Creates a new instance of the <see cref="Font"/> structure based on that of another.
    /// </summary>
    public Font(Font font)
    {
      Family = font.Family;
      Size = font.Size;
      Style = font.Style;
    }

    public static bool operator ==(Font l, Font r) => l.Equals(r);

    public static bool operator !=(Font l, Font r) => !l.Equals(r);

    /// <summary>
    /// Strings are compared ordinally and case-sensitively, and Size must match exactly, so 12f and
    /// 12.0001f differ. A null style does not equal an empty one.
    /// </summary>
    public bool Equals(Font other) => Family == other.Family && Size == other.Size && Style == other.Style;

    /// <inheritdoc />
    public override bool Equals(object obj)
    {
      if (obj is Font style) return Equals(style);
      return false;
    }

    /// <inheritdoc />
    public override int GetHashCode() => Family?.GetHashCode() ?? 0;

    #region serialization

    public void Read(IReader reader)
    {
      // Family and size are read without a Try form. Style, by contrast, keeps its current value
      // when its key is absent.
      Family = reader.ReadString("family");
      Size = reader.ReadFloat("size");
      if (reader.TryReadString("style", out var style))
      {
        Style = style;
      }
    }

    public void Write(IWriter writer)
    {
      writer.WriteString("family", Family);
      writer.WriteFloat("size", Size);
      // A whitespace-only style is not written, so it never reaches the data.
      if (IsStyled)
      {
        writer.WriteString("style", Style);
      }
    }

    #endregion
  }
}

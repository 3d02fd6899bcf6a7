/*
 * Immutable height and width pair with value equality and componentwise comparisons.
 */
using System;

namespace Rhino.Runtime.Code.Text
{
  public class TextSize : IEquatable<TextSize>
  {
    private TextSize() { }
    public TextSize(int height, int width)
    {
      Height = height;
      Width = width;
    }

    /// <summary>
    /// Zero uses the private constructor, leaving both dimensions at 0.
    /// </summary>
    public static TextSize Zero { get; } = new TextSize();

    public int Height { get; }

    public int Width { get; }

    /// <summary>
    /// Ordering needs both dimensions to agree, so the comparisons are partial: for 3x5 and 4x2
    /// neither &lt; nor &gt; holds, and &lt;= is not the negation of &gt;.
    /// </summary>
    public static bool operator >(TextSize l, TextSize r) =>
        l.Height > r.Height && l.Width > r.Width;

    public static bool operator >=(TextSize l, TextSize r) =>
        l.Height >= r.Height && l.Width >= r.Width;

    public static bool operator <(TextSize l, TextSize r) =>
        l.Height < r.Height && l.Width < r.Width;

    public static bool operator <=(TextSize l, TextSize r) =>
        l.Height <= r.Height && l.Width <= r.Width;

    public static bool operator ==(TextSize l, TextSize r) =>
        l is null ? r is null : l.Equals(r);

    public static bool operator !=(TextSize l, TextSize r) =>
        !(l == r);

    public bool Equals(TextSize other)
    {
      if (other is null) return false;
      return Height == other.Height && Width == other.Width;
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as TextSize);
    }

    /// <summary>
    /// Example: height 2 and width 3 give ((391 + 2) * 23) + 3 = 9042.
    /// </summary>
    public override int GetHashCode() =>
        ((17 * 23) + Height) * 23 + Width;
  }
}

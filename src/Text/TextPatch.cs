/*
 * Describes one edit as a range to replace and the text to put there, which
 * TextExtensions.TryPatch applies. Equality compares the text and the range by value.
 */
using System;

namespace Rhino.Runtime.Code.Text
{
  public class TextPatch
  {
    public TextRange Range { get; } = TextRange.Empty;

    public string Text { get; } = string.Empty;

    public TextPatch(TextRange range, string text)
    {
      this.Range = range;
      this.Text = text;
    }
    public TextPatch(TextPosition position, string text)
    {
      // Start and end are the same position, so TryPatch only inserts.
      this.Range = new TextRange(position, position);
      this.Text = text;
    }
    public TextPatch(TextPosition startPosition, TextPosition endPosition, string text)
    {
      this.Range = new TextRange(startPosition, endPosition);
      this.Text = text;
    }

    public static bool operator ==(TextPatch l, TextPatch r) => l is null ? r is null : l.Equals(r);
    public static bool operator !=(TextPatch l, TextPatch r) => !(l == r);

    public bool Equals(TextPatch other)
    {
      if (other is null)
        return false;
      return string.Equals(Text, other.Text) && Equals(Range, other.Range);
    }
    public override bool Equals(object obj)
    {
      return Equals(obj as TextPatch);
    }
    public override int GetHashCode()
    {
      unchecked
      {
        int hashCode = 17;
        hashCode = hashCode * 23 + this.Text.GetHashCode();
        hashCode = hashCode * 23 + this.Range.GetHashCode();
        return hashCode;
      }
    }
  }
}

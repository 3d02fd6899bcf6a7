/*
 * Represents a span from a start line and column to an end line and column. The numeric
 * constructor raises values below 1 to 1, but the TextPosition constructor copies them as given,
 * so Empty and ranges built from TextPosition.None can hold zeros. The relational operators test
 * containment, not order.
 */
using Rhino.Runtime.Code.Serialization;
using System;

namespace Rhino.Runtime.Code.Text
{
  public class TextRange
  {
    public int StartLine { get; private set; } = 1;
    public int StartColumn { get; private set; } = 1;
    public int EndLine { get; private set; } = 1;
    public int EndColumn { get; private set; } = 1;

    public static TextRange Empty { get; } = new TextRange
    {
      StartLine = 0,
      StartColumn = 0,
      EndLine = 0,
      EndColumn = 0,
    };

    /// <summary>
    /// Lets Empty be built with zero fields that the public constructor would raise to 1.
    /// </summary>
    private TextRange() { }
    public TextRange(int startLine, int startColumn, int endLine, int endColumn)
    {
      this.StartLine = (startLine > 0) ? startLine : 1;
      this.StartColumn = (startColumn > 0) ? startColumn : 1;
      this.EndLine = (endLine > 0) ? endLine : 1;
      this.EndColumn = (endColumn > 0) ? endColumn : 1;
    }
    public TextRange(TextPosition start, TextPosition end)
    {
      this.StartLine = start.LineNumber;
      this.StartColumn = start.ColumnNumber;
      this.EndLine = end.LineNumber;
      this.EndColumn = end.ColumnNumber;
    }

    /// <summary>
    /// l &gt; r when l strictly contains r, starting before it and ending after it. So (1,1)-(5,1)
    /// &gt; (2,1)-(3,4) is true, while ranges that only overlap compare false both ways.
    /// </summary>
    public static bool operator >(TextRange l, TextRange r)
    {
      return (l.StartLine < r.StartLine || (l.StartLine == r.StartLine && l.StartColumn < r.StartColumn))
        && (l.EndLine > r.EndLine || (l.EndLine == r.EndLine && l.EndColumn > r.EndColumn));
    }
    /// <summary>
    /// Shared endpoints are allowed here, so every range is &gt;= itself.
    /// </summary>
    public static bool operator >=(TextRange l, TextRange r)
    {
      return (l.StartLine < r.StartLine || (l.StartLine == r.StartLine && l.StartColumn <= r.StartColumn))
        && (l.EndLine > r.EndLine || (l.EndLine == r.EndLine && l.EndColumn >= r.EndColumn));
    }
    public static bool operator <(TextRange l, TextRange r)
    {
      return r > l;
    }
    public static bool operator <=(TextRange l, TextRange r)
    {
      return r >= l;
    }
    public static bool operator ==(TextRange l, TextRange r) => l is null ? r is null : l.Equals(r);
    public static bool operator !=(TextRange l, TextRange r) => !(l == r);

    public bool Equals(TextRange other)
    {
      if (other is null)
        return false;
      return StartLine == other.StartLine
        && StartColumn == other.StartColumn
        && EndLine == other.EndLine
        && EndColumn == other.EndColumn;
    }
    public override bool Equals(object obj)
    {
      return Equals(obj as TextRange);
    }
    public override int GetHashCode()
    {
      unchecked
      {
        int hashCode = 17;
        hashCode = hashCode * 23 + this.StartLine;
        hashCode = hashCode * 23 + this.StartColumn;
        hashCode = hashCode * 23 + this.EndLine;
        hashCode = hashCode * 23 + this.EndColumn;
        return hashCode;
      }
    }
  }
}

/*
 * Represents a 1-based line and column pair that can be compared, parsed from "line:column" or
 * "[line:column]", printed and serialized. Every constructor goes through SetPosition, which turns
 * zero or negative values into 1. Only None, built with the setters, holds zeros.
 */
using Rhino.Runtime.Code.Serialization;
using System;

namespace Rhino.Runtime.Code.Text
{
  public class TextPosition : IEquatable<TextPosition>, IComparable<TextPosition>, ISerializable
  {
    public const char SEPARATOR = ':';

    public int LineNumber { get; set; } = 1;
    public int ColumnNumber { get; set; } = 1;

    public static TextPosition Start { get; } = new TextPosition();
    /// <summary>
    /// Built with the setters because the constructors would raise the zeros to 1.
    /// TextLineConverter returns this for lines that have no counterpart.
    /// </summary>
    public static TextPosition None { get; } = new TextPosition { LineNumber = 0, ColumnNumber = 0 };

    [DataConstructor]
    protected TextPosition() { }

    public TextPosition(int lineNo)
    {
      this.SetPosition(lineNo, 1);
    }
    public TextPosition(int lineNo, int columnNo)
    {
      this.SetPosition(lineNo, columnNo);
    }
    /// <summary>
    /// Null or whitespace input throws ArgumentNullException, and any other unparsable text throws
    /// ArgumentException.
    /// </summary>
    public TextPosition(string repr)
    {
      if (string.IsNullOrWhiteSpace(repr))
        throw new ArgumentNullException(nameof(repr));
      if (TextPosition.TryParse(repr, out var position))
      {
        this.SetPosition(position);
        return;
      }
      throw new ArgumentException("repr must be formatted as line:column or [line:column]");
    }
    /// <summary>
    /// Roslyn spans are 0-based, which is why both line and character get +1. Only the span's start
    /// is kept.
    /// </summary>
    public TextPosition(Microsoft.CodeAnalysis.FileLinePositionSpan span)
    {
      this.SetPosition(span.StartLinePosition.Line + 1, span.StartLinePosition.Character + 1);
    }
    public TextPosition(TextPosition position)
    {
      this.SetPosition(position);
    }

    /// <summary>
    /// Two integer parts around ':' give line and column once '[' and ']' are stripped, so "[3:7]"
    /// and "3:7" both parse. Otherwise a bare integer gives that line at column 1. Values pass
    /// through the constructor, so "0:-2" becomes (1,1). On failure, position is Start.
    /// </summary>
    public static bool TryParse(string repr, out TextPosition position)
    {
      position = TextPosition.Start;
      var tokens = repr.Split(TextPosition.SEPARATOR);
      if (tokens.Length == 2
      && int.TryParse(tokens[0].TrimStart('['), out var line)
      && int.TryParse(tokens[1].TrimEnd(']'), out var column))
      {
        position = new TextPosition(line, column);
        return true;
      }
      else if (int.TryParse(repr, out line))
      {
        position = new TextPosition(line);
        return true;
      }

      return false;
    }

    /// <summary>
    /// Keeps the line and sets the column, so [4:9].FromLine() is [4:1].
    /// </summary>
    public TextPosition FromLine(int columnNo = 1)
    {
      return new TextPosition(this.LineNumber, columnNo);
    }
    public TextPosition FromColumn(int lineNo = 1)
    {
      return new TextPosition(lineNo, this.ColumnNumber);
    }

    protected void SetPosition(int lineNo, int columnNo)
    {
      this.LineNumber = (lineNo > 0) ? lineNo : 1;
      this.ColumnNumber = (columnNo > 0) ? columnNo : 1;
    }
    protected void SetPosition(TextPosition position)
    {
      this.SetPosition(position.LineNumber, position.ColumnNumber);
    }

    /// <summary>
    /// Orders positions by line first, then by column. The &gt;= and &lt;= operators below add
    /// Equals to this.
    /// </summary>
    public static bool operator >(TextPosition l, TextPosition r)
    {
      return (l.LineNumber > r.LineNumber)
        || (l.LineNumber == r.LineNumber && l.ColumnNumber > r.ColumnNumber);
    }
    public static bool operator >=(TextPosition l, TextPosition r)
    {
      return (l > r) || l.Equals(r);
    }
    public static bool operator <(TextPosition l, TextPosition r)
    {
      return (l.LineNumber < r.LineNumber)
        || (l.LineNumber == r.LineNumber && l.ColumnNumber < r.ColumnNumber);
    }
    public static bool operator <=(TextPosition l, TextPosition r)
    {
      return (l < r) || l.Equals(r);
    }
    public static bool operator !=(TextPosition left, TextPosition right)
    {
      return !(left == right);
    }
    public static bool operator ==(TextPosition left, TextPosition right)
    {
      if (left is null)
        return right is null;
      return left.Equals(right);
    }
    public int CompareTo(TextPosition other)
    {
      if (other is null)
        return 1;
      var lineCompare = this.LineNumber.CompareTo(other.LineNumber);
      if (lineCompare == 0)
        return this.ColumnNumber.CompareTo(other.ColumnNumber);
      return lineCompare;
    }
    public bool Equals(TextPosition other)
    {
      if (other is null)
        return false;
      return LineNumber == other.LineNumber &&
             ColumnNumber == other.ColumnNumber;
    }
    public override bool Equals(object obj)
    {
      return Equals(obj as TextPosition);
    }
    /// <summary>
    /// Equal positions give equal sums, which keeps the hash consistent with Equals.
    /// </summary>
    public override int GetHashCode()
    {
      return this.LineNumber + this.ColumnNumber;
    }
    public override string ToString()
    {
      // Produces the bracketed form that TryParse reads back.
      return $"[{this.LineNumber}{TextPosition.SEPARATOR}{this.ColumnNumber}]";
    }

    /// <summary>
    /// A missing key keeps the current value, and values below 1 are raised to 1.
    /// </summary>
    public virtual void Read(IReader reader)
    {
      if (reader.TryReadInt32("line", out var lineNo))
        this.LineNumber = (lineNo > 0) ? lineNo : 1;
      if (reader.TryReadInt32("column", out var columnNo))
        this.ColumnNumber = (columnNo > 0) ? columnNo : 1;
    }
    /// <summary>
    /// Values of 1 or less are not written; when read back, the missing keys fall back to the
    /// default of 1.
    /// </summary>
    public virtual void Write(IWriter writer)
    {
      if (this.LineNumber > 1)
        writer.WriteInt32("line", this.LineNumber);
      if (this.ColumnNumber > 1)
        writer.WriteInt32("column", this.ColumnNumber);
    }
  }
}

/*
 * Maps line numbers in text where lines were inserted or removed back to the original numbering.
 * Move records each shift in original line numbers, adding the total of earlier moves. End must
 * follow the last Move, because each Move resets _lastLine and Convert returns None beyond it.
 */
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Runtime.Code.Text
{
  public class TextLineConverter : TextPositionConverter
  {
    private struct LineMove
    {
      public uint StartLine;
      public uint EndLine;
      public int Move;
      public int Offset;
    }
    private readonly List<LineMove> _moves = new List<LineMove>();
    private uint _lastLine;

    public void Move(uint lineno, int move)
    {
      if (lineno == 0 || move == 0)
        return;
      var offset = _moves.Sum(m => m.Move) + move;
      var end = (int)lineno + offset;
      int start;
      if (move > 0)
        start = end - move;
      else
        start = end;
      var line = new LineMove
      {
        EndLine = (uint)(end > start ? end : start),
        StartLine = (uint)(start >= 0 ? start : 0),
        Move = move,
        Offset = -offset,
      };
      _lastLine = line.EndLine;
      _moves.Add(line);
    }
    public void End(uint lineno)
    {
      var offset = _moves.Sum(m => m.Move);
      var end = (int)lineno + offset;
      _lastLine = (uint)(end > 0 ? end : 0);
    }

    public override IDictionary<TextPosition, TextPosition> Convert(IEnumerable<TextPosition> positions)
    {
      var converted = new Dictionary<TextPosition, TextPosition>();
      foreach (var position in positions)
        converted[position] = this.Convert(position);
      return converted;
    }
    /// <summary>
    /// Tries moves from the largest EndLine down, and the first move ending at or below the line
    /// supplies the offset. Lines before every move come back unchanged.
    /// </summary>
    public override TextPosition Convert(TextPosition position)
    {
      if (position.LineNumber > _lastLine)
        return TextPosition.None;
      foreach (var move in _moves.OrderByDescending(m => m.EndLine))
      {
        if (position.LineNumber < move.EndLine && position.LineNumber >= move.StartLine)
        {
          return TextPosition.None;
        }
        else if (position.LineNumber >= move.EndLine)
        {
          return new TextPosition((position.LineNumber + move.Offset), position.ColumnNumber);
        }
      }
      return position;
    }
  }
}

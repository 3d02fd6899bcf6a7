/*
 * Describes one text edit, the text to put in place of a range given by start and end line and
 * position; EditContext hands it to Code.Text.Patch when the control reports a partial change.
 */
namespace Rhino.Runtime.Code.Editing
{
    public class CodePatch
    {
        public CodeRange Range { get; }
        public string Text { get; }

        public CodePatch(CodeRange range, string text)
        {
            Range = range;
            Text = text;
        }
    }

    public class CodeRange
    {
        public int StartLine { get; }
        public int StartPosition { get; }
        public int EndLine { get; }
        public int EndPosition { get; }

        public CodeRange(int startLine, int startPosition, int endLine, int endPosition)
        {
            StartLine = startLine;
            StartPosition = startPosition;
            EndLine = endLine;
            EndPosition = endPosition;
        }
    }
}

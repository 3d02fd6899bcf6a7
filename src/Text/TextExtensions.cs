/*
 * Provides extension helpers for text: detecting an encoding from a leading byte-order mark,
 * splitting text into lines, measuring indentation, and converting between character indices and
 * 1-based line/column positions. GetEncoding compares the leading bytes with each nested
 * encoding's mark. Those encodings use StripBOM to drop the mark when decoding and PrefixBOM to
 * prepend it when encoding. The position-based helpers (TryGetToken, TryGetCharacter,
 * TryGetLastOpenParenthesis) first turn a TextPosition into an index with TryGetIndex. TryPatch
 * resolves its TextRange to indices with TryGetIndexRange before it edits the text. The newline
 * tables and the two regexes are static state shared by every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Rhino.Runtime.Code.Text
{
  public static class TextExtensions
  {
    /// <summary>
    /// GetString drops the first three bytes without checking them, so its input must already start
    /// with the mark that MatchesMark tests for.
    /// </summary>
    public class UTF7BOMEncoding : UTF7Encoding
    {
      public static byte[] BOM { get; } = new byte[] { 43, 47, 118 };

      /// <summary>
      /// Needs at least three bytes, so shorter arrays, including empty ones, never match.
      /// </summary>
      public static bool MatchesMark(byte[] bytes)
      {
        return bytes.Length >= 3
          && bytes[0] == BOM[0]
          && bytes[1] == BOM[1]
          && bytes[2] == BOM[2];
      }
      public override string GetString(byte[] bytes)
      {
        return Encoding.UTF7.GetString(bytes.StripBOM(3));
      }
      public override byte[] GetBytes(string s)
      {
        return Encoding.UTF7.GetBytes(s).PrefixBOM(BOM);
      }
    }
    public class UTF8BOMEncoding : UTF8Encoding
    {
      /// <summary>
      /// Passing true makes the base UTF8Encoding report a preamble. The GetString and GetBytes
      /// overrides still add and remove the mark themselves.
      /// </summary>
      public UTF8BOMEncoding() : base(true) { }
      public static byte[] BOM { get; } = new byte[] { 239, 187, 191 };

      public static bool MatchesMark(byte[] bytes)
      {
        return bytes.Length >= 3
          && bytes[0] == BOM[0]
          && bytes[1] == BOM[1]
          && bytes[2] == BOM[2];
      }
      public override string GetString(byte[] bytes)
      {
        return Encoding.UTF8.GetString(bytes.StripBOM(3));
      }
      public override byte[] GetBytes(string s)
      {
        return Encoding.UTF8.GetBytes(s).PrefixBOM(BOM);
      }
    }
    public class UTF16LEBOMEncoding : UnicodeEncoding
    {
      public static byte[] BOM { get; } = new byte[] { 255, 254 };

      public static bool MatchesMark(byte[] bytes)
      {
        return bytes.Length >= 2
          && bytes[0] == BOM[0]
          && bytes[1] == BOM[1];
      }
      public override string GetString(byte[] bytes)
      {
        return Encoding.Unicode.GetString(bytes.StripBOM(2));
      }
      public override byte[] GetBytes(string s)
      {
        return Encoding.Unicode.GetBytes(s).PrefixBOM(BOM);
      }
    }
    public class UTF16BEBOMEncoding : UnicodeEncoding
    {
      /// <summary>
      /// Sets up the base as big-endian with a byte order mark. The overrides below delegate to
      /// Encoding.BigEndianUnicode.
      /// </summary>
      public UTF16BEBOMEncoding() : base(true, true) { }
      public static byte[] BOM { get; } = new byte[] { 254, 255 };

      public static bool MatchesMark(byte[] bytes)
      {
        return bytes.Length >= 2
        && bytes[0] == BOM[0]
        && bytes[1] == BOM[1];
      }
      public override string GetString(byte[] bytes)
      {
        return Encoding.BigEndianUnicode.GetString(bytes.StripBOM(2));
      }
      public override byte[] GetBytes(string s)
      {
        return Encoding.BigEndianUnicode.GetBytes(s).PrefixBOM(BOM);
      }
    }
    /// <summary>
    /// The first two bytes of this four-byte mark are the same as the UTF16LEBOMEncoding mark,
    /// which is why GetEncoding tests this class first.
    /// </summary>
    public class UTF32LEBOMEncoding : UnicodeEncoding
    {
      public static byte[] BOM { get; } = new byte[] { 255, 254, 0, 0 };

      public static bool MatchesMark(byte[] bytes)
      {
        return bytes.Length >= 4
          && bytes[0] == BOM[0]
          && bytes[1] == BOM[1]
          && bytes[2] == BOM[2]
          && bytes[3] == BOM[3];
      }
      public override string GetString(byte[] bytes)
      {
        return Encoding.UTF32.GetString(bytes.StripBOM(4));
      }
      public override byte[] GetBytes(string s)
      {
        return Encoding.UTF32.GetBytes(s).PrefixBOM(BOM);
      }
    }
    public class UTF32BEBOMEncoding : UnicodeEncoding
    {
      /// <summary>
      /// This is a big-endian UTF-32 codec that emits a mark. It is kept as a field because, unlike
      /// the other classes, there is no static Encoding property for it to delegate to.
      /// </summary>
      private readonly System.Text.Encoding _encoding = new UTF32Encoding(true, true);
      public static byte[] BOM { get; } = new byte[] { 0, 0, 254, 255 };

      public static bool MatchesMark(byte[] bytes)
      {
        return bytes.Length >= 4
          && bytes[0] == BOM[0]
          && bytes[1] == BOM[1]
          && bytes[2] == BOM[2]
          && bytes[3] == BOM[3];
      }
      public override string GetString(byte[] bytes)
      {
        return _encoding.GetString(bytes.StripBOM(4));
      }
      public override byte[] GetBytes(string s)
      {
        return _encoding.GetBytes(s).PrefixBOM(BOM);
      }
    }

    /// <summary>
    /// GetEncoding returns these same six instances on every call rather than creating new ones.
    /// </summary>
    public static System.Text.Encoding UTF7BOM { get; } = new UTF7BOMEncoding();
    public static System.Text.Encoding UTF8BOM { get; } = new UTF8BOMEncoding();
    public static System.Text.Encoding UTF16LEBOM { get; } = new UTF16LEBOMEncoding();
    public static System.Text.Encoding UTF16BEBOM { get; } = new UTF16BEBOMEncoding();
    public static System.Text.Encoding UTF32LEBOM { get; } = new UTF32LEBOMEncoding();
    public static System.Text.Encoding UTF32BEBOM { get; } = new UTF32BEBOMEncoding();

    /// <summary>
    /// Tries each mark in turn and returns defaultEncoding when none matches, which includes arrays
    /// shorter than two bytes.
    /// </summary>
    public static Encoding GetEncoding(this byte[] bytes, Encoding defaultEncoding)
    {
      if (UTF7BOMEncoding.MatchesMark(bytes))
        return UTF7BOM;
      if (UTF8BOMEncoding.MatchesMark(bytes))
        return UTF8BOM;
      // This test must stay ahead of the UTF-16 little-endian check. Otherwise input with the
      // four-byte mark would match the two-byte one first and be decoded as UTF-16.
      if (UTF32LEBOMEncoding.MatchesMark(bytes))
        return UTF32LEBOM;
      if (UTF16LEBOMEncoding.MatchesMark(bytes))
        return UTF16LEBOM;
      if (UTF16BEBOMEncoding.MatchesMark(bytes))
        return UTF16BEBOM;
      if (UTF32BEBOMEncoding.MatchesMark(bytes))
        return UTF32BEBOM;
      return defaultEncoding;
    }
    /// <summary>
    /// Returns a new array without the first bomSize bytes. A bomSize at or above the length gives
    /// an empty array, and zero or a negative value copies everything.
    /// </summary>
    public static byte[] StripBOM(this byte[] bytes, int bomSize)
    {
      return bytes.Skip(bomSize).ToArray();
    }
    /// <summary>
    /// Builds a new array holding bom followed by bytes, leaving both inputs untouched. For
    /// example, a 2-byte mark and 5 data bytes give 7 bytes, with the data starting at index 2.
    /// </summary>
    public static byte[] PrefixBOM(this byte[] bytes, byte[] bom)
    {
      var output = new byte[bom.Length + bytes.Length];
      Array.Copy(bom, 0, output, 0, bom.Length);
      Array.Copy(bytes, 0, output, bom.Length, bytes.Length);
      return output;
    }

    /// <summary>
    /// String.Split tries separators in array order at each position, so "\r\n" must come first.
    /// Otherwise a Windows line ending would be split twice and produce an extra empty line.
    /// </summary>
    private static readonly string[] s_newLineStrs =
    {
      "\r\n", // Windows
      "\r",   // Classic Mac OS
      "\n",   // Unix
    };
    /// <summary>
    /// A lone "\r" is not listed, so TrimEndNewLine leaves text that ends only in "\r" as it is.
    /// </summary>
    private static readonly string[] s_trimEndStrs =
    {
      "\r\n", // Windows
      "\n",   // Unix (OSX) & Sun
    };
    /// <summary>
    /// A token is a letter followed by letters, digits or dots, so "obj.Method2" counts as one
    /// token.
    /// </summary>
    private static readonly Regex s_tokens = new Regex(@"[\s]?(?<token>[a-zA-Z]+[a-zA-Z0-9\.]*)");
    /// <summary>
    /// With Multiline, ^ matches at every line start, so only lines that begin directly with using
    /// or import are found. The capture runs up to a semicolon or line break, so "using
    /// System.Text;" yields "System.Text".
    /// </summary>
    private static readonly Regex s_namespaceFinder = new Regex(@"^(using|import)\s+(?<namespace>[^;\r\n]+)", RegexOptions.Multiline);

    /// <summary>
    /// With includeLastEmptyLine, Split keeps every empty piece, so "a\n" gives ["a", ""].
    /// Otherwise the lazy splitter drops the trailing empty line and gives ["a"]. The two paths
    /// differ on a lone "\r": Split breaks the line there, while ToLinesLazy just drops the
    /// character.
    /// </summary>
    public static string[] ToLines(this string text, bool includeLastEmptyLine = true)
    {
      if (includeLastEmptyLine)
        return text.Split(s_newLineStrs, StringSplitOptions.None);
      return text.ToLinesLazy(includeLastEmptyLine).ToArray();
    }
    /// <summary>
    /// Breaks lines only at '\n'. Each '\r' is dropped unless includeCarriageReturn is set, in
    /// which case it stays in its line, so "a\r\nb" yields "a\r" and "b". The text after the last
    /// '\n' becomes the final line.
    /// </summary>
    public static IEnumerable<string> ToLinesLazy(this string str, bool includeLastEmptyLine = true, bool includeCarriageReturn = false)
    {
      var strBuilder = new StringBuilder();
      foreach (var ch in str)
      {
        switch (ch)
        {
          case '\n':
            yield return strBuilder.ToString();
            strBuilder = new StringBuilder();
            break;
          case '\r':
            // Check for appending carriage return
            // If not, just ignore...
            if (includeCarriageReturn)
              strBuilder.Append(ch);
            break;
          default:
            strBuilder.Append(ch);
            break;
        }
      }
      // Empty input yields a single empty line when includeLastEmptyLine is true and nothing
      // otherwise.
      var last = strBuilder.ToString();
      if (includeLastEmptyLine)
        yield return last;
      else if (!string.IsNullOrEmpty(last))
        yield return last;
    }
    /// <summary>
    /// Counts '\n' characters plus one, so empty text is one line and "a\n" is two. This matches
    /// ToLines when the last empty line is kept, except that breaks made by a lone "\r" are not
    /// counted.
    /// </summary>
    public static int CountLines(this string str)
    {
      int lineCount = 1;
      foreach (var c in str)
        if (c == '\n')
          lineCount++;
      return lineCount;
    }
    /// <summary>
    /// Removes at most one "\r\n" and then at most one "\n", checking the already-trimmed text. So
    /// "a\r\n" becomes "a", "a\n\n" becomes "a\n", and "a\n\r\n" becomes "a".
    /// </summary>
    public static string TrimEndNewLine(this string text)
    {
      foreach (var newline in s_trimEndStrs)
        if (text.EndsWith(newline))
          text = text.Substring(0, text.Length - newline.Length);
      return text;
    }
    /// <summary>
    /// Any of the three line endings ends the first line, and empty text returns an empty string.
    /// </summary>
    public static string FirstLine(this string text)
    {
      return text.Split(s_newLineStrs, StringSplitOptions.None).First();
    }

    /// <summary>
    /// Yields results lazily using a culture-sensitive comparison. Each search resumes after the
    /// previous hit, so matches never overlap: "aaaa" searched for "aa" yields 0 and 2. An empty
    /// value yields nothing, because searching for it would find the same index forever.
    /// </summary>
    public static IEnumerable<int> IndicesOf(this string text, string value, bool matchCase = true)
    {
      if (string.IsNullOrEmpty(value))
        yield break;

      var compare = matchCase
        ? StringComparison.CurrentCulture
        : StringComparison.CurrentCultureIgnoreCase;
      int index = 0;
      while (true)
      {
        index = text.IndexOf(value, index, compare);
        if (index == -1)
          break;
        yield return index;
        index += value.Length;
      }
    }
    /// <summary>
    /// Unlike string.IndexOf, which returns 0 for an empty value, this returns -1. The comparison
    /// uses the current culture, not ordinal rules.
    /// </summary>
    public static int IndexOf(this string text, string value, bool matchCase = true)
    {
      if (string.IsNullOrEmpty(value))
        return -1;
      var compare = matchCase
        ? StringComparison.CurrentCulture
        : StringComparison.CurrentCultureIgnoreCase;
      return text.IndexOf(value, compare);
    }
    /// <summary>
    /// Looks only at the first '\n'. If the character before it is '\r', the text is taken as
    /// "\r\n". Otherwise "\n" is returned, including when there is no '\n' at all, when '\n' is at
    /// index 0, or when the text uses only "\r".
    /// </summary>
    public static string GetLineEnding(this string text)
    {
      var crIndex = text.IndexOf('\n');
      if (crIndex > 0 && text[crIndex - 1] == '\r')
        return s_newLineStrs[0]; // "\r\n"
      return s_trimEndStrs[1]; // Unix & Sun
    }

    public static string GetIndentation(this string text)
    {
      // Splits with ToLinesLazy defaults, so carriage returns are removed before indentation is
      // measured.
      return ToLinesLazy(text).GetIndentation();
    }
    /// <summary>
    /// Takes the first line that starts with a space or tab and returns its leading run of that
    /// same character, so " \tx" yields " ". A line made only of that character, such as "    ",
    /// never reaches the return and the search moves on to the next line. If no line qualifies, the
    /// result is empty.
    /// </summary>
    public static string GetIndentation(this IEnumerable<string> lines)
    {
      var indentChars = new[] { ' ', '\t' };
      foreach (var line in lines)
      {
        if (line.Length < 1)
          continue;
        char ch = line[0];
        foreach (var indentChar in indentChars)
        {
          if (ch == indentChar)
          {
            // Get number of indentation
            var indentBuilder = new StringBuilder();
            indentBuilder.Append(indentChar);

            for (int i = 1; i < line.Length; i++)
            {
              if (line[i] == indentChar)
                indentBuilder.Append(indentChar);
              else
                return indentBuilder.ToString();
            }
          }
        }
      }
      return string.Empty;
    }
    public static TextRange GetIndentedRange(this IEnumerable<string> lines, string indent)
    {
      bool hasIndent = false;
      int start = 0;
      int end = 0;
      int lineNo = 1; // NOTE: Column number should always be 1
      foreach (var line in lines)
      {
        if (line.StartsWith(indent))
        {
          if (!hasIndent)
          {
            hasIndent = true;
            start = lineNo;
          }
        }
        else if (hasIndent && !string.IsNullOrWhiteSpace(line))
        {
          end = lineNo - 1;
          break;
        }
        lineNo++;
      }
      start = (start == 0) ? 1 : start;
      // A block that runs to the end of the input ends at the last line. Empty input gives end 0,
      // which the TextRange constructor raises to 1.
      end = (end == 0) ? (lineNo - 1) : end;
      return new TextRange(start, 1, end, 1);
    }

    public static IEnumerable<string> GetImportedNamespaces(this string text)
    {
      foreach (Match match in s_namespaceFinder.Matches(text))
      {
        if (match.Success)
          yield return match.Groups["namespace"].Value;
      }
    }

    /// <summary>
    /// Maps cc.Range to character indices, then acts on the span. An empty replacement with a
    /// non-empty span deletes it, a non-empty span is replaced with the new text, and an empty span
    /// gets the text inserted at start. If the range cannot be mapped, patched is the unchanged
    /// text.
    /// </summary>
    public static bool TryPatch(this string text, TextPatch cc, out string patched)
    {
      if (text.TryGetIndexRange(cc.Range, out var start, out var end))
      {
        var count = (end - start);
        if (string.IsNullOrEmpty(cc.Text) && count > 0)
        {
          text = text.Remove(start, count);
        }
        else if (count > 0)
        {
          count = (start + count) > text.Length ? text.Length - start : count;
          text = text.Remove(start, count);
          text = text.Insert(start, cc.Text);
        }
        else
        {
          text = text.Insert(start, cc.Text);
        }
      }
      patched = text;
      return true;
    }

    /// <summary>
    /// Counts lines and columns from (1,1): '\n' starts a new line at column 1, and every other
    /// character, '\r' included, moves one column on. The loop goes up to text.Length so the index
    /// just past the end also maps: in "ab\nc", index 3 is (2,1) and index 4 is (2,2). Out-of-range
    /// indices give false and null.
    /// </summary>
    public static bool TryGetPosition(this string text, int index, out TextPosition position)
    {
      int line = TextPosition.Start.LineNumber;
      int column = TextPosition.Start.ColumnNumber;
      for (int current = 0; current <= text.Length; current++)
      {
        if (current == index)
        {
          position = new TextPosition(line, column);
          return true;
        }
        if (current < text.Length && text[current] == '\n')
        {
          line++;
          column = 1;
        }
        else
        {
          column++;
        }
      }
      position = null;
      return false;
    }
    /// <summary>
    /// Works as the inverse of TryGetPosition, using the same counting, and returns the first index
    /// where the running line and column equal the position. A column past a line's end never
    /// matches because the column resets at '\n', so (1,4) in "ab\nc" fails.
    /// </summary>
    public static bool TryGetIndex(this string text, TextPosition position, out int index)
    {
      int line = TextPosition.Start.LineNumber;
      int column = TextPosition.Start.ColumnNumber;
      for (int current = 0; current < text.Length; current++)
      {
        if (line == position.LineNumber && column == position.ColumnNumber)
        {
          index = current;
          return true;
        }
        if (text[current] == '\n')
        {
          line++;
          column = 1;
        }
        else
        {
          column++;
        }
      }
      // This check after the loop maps the position just past the last character to text.Length.
      if (line == position.LineNumber && column == position.ColumnNumber)
      {
        index = text.Length;
        return true;
      }
      index = -1;
      return false;
    }
    /// <summary>
    /// Adds each line's length plus one for its '\n' to reach StartLine, then adds the lines up to
    /// EndLine, and finally adds the columns minus one. In "ab\nc d\nef" style text "ab\ncd\nef",
    /// the range (2,1)-(3,2) gives start 3 and end 7, with end exclusive. An EndLine before
    /// StartLine is treated as StartLine.
    /// </summary>
    public static bool TryGetIndexRange(this string text, TextRange range, out int startIndex, out int endIndex)
    {
      var startline = range.StartLine;
      var endline = (range.EndLine < range.StartLine) ? range.StartLine : range.EndLine;
      int start = 0;
      int end = 0;
      int lineNo = 1;
      foreach (var line in text.ToLinesLazy(true, true))
      {
        var count = line.Length + 1;
        if (lineNo < startline)
        {
          start += count;
          end = start;
        }
        else if (lineNo >= endline)
        {
          break;
        }
        else
        {
          end += count;
        }
        lineNo++;
      }
      start += range.StartColumn - 1;
      end += range.EndColumn - 1;
      // When EndLine lies past the last line, the loop also counts a '\n' that the last line does
      // not have. This clamp keeps end within the text.
      end = (end > text.Length) ? text.Length : end;
      startIndex = start;
      endIndex = end;
      // Returns false when the end comes before the start, for example on one line with EndColumn
      // below StartColumn.
      return start <= end;
    }
    /// <summary>
    /// An out-of-range index gives false and the NUL character.
    /// </summary>
    public static bool TryGetCharacter(this string text, int index, out char character)
    {
      character = (char)0;
      if (index >= 0 && index < text.Length)
      {
        character = text[index];
        return true;
      }
      return false;
    }
    /// <summary>
    /// TryGetIndex accepts the position just past the end, but then the index check here rejects
    /// it.
    /// </summary>
    public static bool TryGetCharacter(this string text, TextPosition position, out char character)
    {
      if (text.TryGetIndex(position, out var index))
        return text.TryGetCharacter(index, out character);
      character = (char)0;
      return false;
    }

    /// <summary>
    /// Scans text before index, or the whole text when index is negative, pushing the index of each
    /// '(' and popping on each ')'. Unmatched ')' are ignored. The top of the stack is the
    /// innermost parenthesis still open: "f(a, g(b), " with index 11 returns 1.
    /// </summary>
    public static bool TryGetLastOpenParenthesis(this string text, int index, out int parenthesisIndex)
    {
      parenthesisIndex = 0;
      var count = (index >= 0) ? index : text.Length;
      if (count <= 0)
        return false;
      var stack = new Stack<int>();
      for (int current = 0; current < count; current++)
      {
        switch (text[current])
        {
          case '(':
            stack.Push(current);
            break;
          case ')':
            if (stack.Count > 0)
              stack.Pop();
            break;
        }
      }
      if (stack.Count == 0)
        return false;
      parenthesisIndex = stack.Peek();
      return true;
    }
    public static bool TryGetLastOpenParenthesis(this string text, TextPosition position, out int parenthesisIndex)
    {
      if (text.TryGetIndex(position, out var index))
        return text.TryGetLastOpenParenthesis(index, out parenthesisIndex);
      parenthesisIndex = 0;
      return false;
    }

    /// <summary>
    /// Goes through a position first, so index text.Length is accepted and gives the last line.
    /// </summary>
    public static bool TryGetLine(this string text, int index, out string line)
    {
      if (text.TryGetPosition(index, out var position))
        return text.TryGetLine(position, out line);
      line = null;
      return false;
    }
    /// <summary>
    /// Only the line number is used; the column is ignored. Lines come from ToLinesLazy defaults,
    /// so they carry no '\r'.
    /// </summary>
    public static bool TryGetLine(this string text, TextPosition position, out string line)
    {
      int index = 0;
      foreach (var item in text.ToLinesLazy())
      {
        if (index + 1 == position.LineNumber)
        {
          line = item;
          return true;
        }
        index++;
      }
      line = null;
      return false;
    }

    /// <summary>
    /// Runs s_tokens on the text before position, which excludes position itself, and returns the
    /// last token found. That token need not touch position: "foo.bar + " with position 9 yields
    /// "foo.bar". Position 0 or past the end gives false.
    /// </summary>
    public static bool TryGetToken(this string text, int position, out string token)
    {
      token = null;
      if (position < 1 || position > text.Length)
        return false;
      var matches = s_tokens.Matches(text.Substring(0, position));
      if (matches.Count > 0)
      {
        token = matches[matches.Count - 1].Groups["token"].Value;
        return true;
      }
      return false;
    }
    public static bool TryGetToken(this string text, TextPosition position, out string token)
    {
      // The index from TryGetIndex is used as the prefix length, so the character at the position
      // itself is not searched.
      if (text.TryGetIndex(position, out var index))
        return text.TryGetToken(index, out token);
      token = null;
      return false;
    }

    /// <summary>
    /// Any exception from the constructor yields false, including the one thrown for null text.
    /// RegexOptions.Compiled makes building slower and matching faster.
    /// </summary>
    public static bool TryToRegex(this string text, out Regex regex)
    {
      regex = null;
      try
      {
        regex = new Regex(text, RegexOptions.Compiled);
        return true;
      }
      catch
      {
        // Not a regular expression
        return false;
      }
    }
    /// <summary>
    /// Plain words are valid patterns, so most ordinary text returns true.
    /// </summary>
    public static bool IsRegex(this string text)
    {
      return text.TryToRegex(out var expr);
    }
  }
}

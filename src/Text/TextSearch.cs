/*
 * Describes a found text match by its position, criteria and matched text, and a
 * search-and-replace criteria that rewrites text at a match. TextSearchReplaceCriteria extends the
 * search criteria with a replacement term. TryReplace turns the match position into a string
 * index, removes as many characters as the matched text holds and inserts the replacement there.
 * Both types print in an s/search/replace/ form with flags.
 */
using Rhino.Runtime.Code.Storage;

using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Rhino.Runtime.Code.Text
{
#pragma warning disable CA1036 // Override methods on comparable types (check done manually)
  public class TextSearchMatch : IEquatable<TextSearchMatch>
  {
    public TextSearchMatch(int lineNo, int columnNo, TextSearchCriteria criteria, String value)
        : this(new TextPosition(lineNo, columnNo), criteria, value)
    { }

    public TextSearchMatch(TextPosition position, TextSearchCriteria criteria, string value)
    {
      this.Position = position;
      this.Criteria = criteria;
      this.Text = value;
    }

    public TextPosition Position { get; } = TextPosition.None;

    public TextSearchCriteria Criteria { get; } = TextSearchCriteria.None;

    public string Text { get; } = string.Empty;

    public static bool operator !=(TextSearchMatch left, TextSearchMatch right)
    {
      return !(left == right);
    }

    public static bool operator ==(TextSearchMatch left, TextSearchMatch right)
    {
      return left is null ? right is null : left.Equals(right);
    }

    public bool Equals(TextSearchMatch other)
    {
      if (other is null) return false;
      // Matches are equal when criteria, position and text all agree; GetHashCode uses criteria
      // alone, which stays consistent because equal matches share criteria.
      return Criteria.Equals(other.Criteria) &&
             Position.Equals(other.Position) &&
             Text == other.Text;
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as TextSearchMatch);
    }

    public override string ToString()
    {
      var buff = new System.Text.StringBuilder();
      var pos = Position.ToString();
      // Drops the last character of the position string before appending the s/ part.
      buff.Append(pos.Substring(0, pos.Length - 1));
      buff.Append(" s/");
      buff.Append(Criteria.SearchTerm);
      buff.Append('/');
      buff.Append(Text);
      buff.Append('/');
      if (Criteria.IsRegex) buff.Append('g');
      if (!Criteria.IsCaseSensitive) buff.Append("I");
      return buff.ToString();
    }

    public override int GetHashCode()
    {
      return Criteria.GetHashCode();
    }
  }

  public interface ITextSearchReplaceCriteria : ITextSearchCriteria
  {
    string ReplaceTerm { get; }
    bool TryReplace(string text, TextSearchMatch match, out string xformed);
    bool IsValid();
  }

  public class TextSearchReplaceCriteria : TextSearchCriteria, ITextSearchReplaceCriteria, IEquatable<TextSearchReplaceCriteria>
  {
    protected TextSearchReplaceCriteria() { }

    public TextSearchReplaceCriteria(string searchTerm, string replaceTerm, bool isCaseSensitive = default)
        : base(searchTerm, isCaseSensitive)
    {
      // A null replacement becomes empty, so these constructors never leave ReplaceTerm null.
      ReplaceTerm = replaceTerm ?? string.Empty;
    }

    public TextSearchReplaceCriteria(Regex regex, string replaceTerm, bool isCaseSensitive = default)
        : base(regex, isCaseSensitive)
    {
      ReplaceTerm = replaceTerm ?? string.Empty;
    }

    public TextSearchReplaceCriteria(TextSearchReplaceCriteria criteria)
        : base(criteria)
    {
      ReplaceTerm = criteria.ReplaceTerm;
    }

    /// <summary>
    /// Any uses the regex .*, which matches every input including an empty one, and replaces with
    /// empty text.
    /// </summary>
    public static TextSearchReplaceCriteria Any { get; } = new TextSearchReplaceCriteria(new Regex(".*"), string.Empty);

    public static new TextSearchReplaceCriteria None { get; } = new TextSearchReplaceCriteria();

    public string ReplaceTerm { get; } = string.Empty;

    public bool TryReplace(string text, TextSearchMatch match, out string xformed)
    {
      xformed = default;
      // Fails, leaving xformed null, when the position has no index in text.
      if (text.TryGetIndex(match.Position, out var index))
      {
        // Example: for text abcdef, a match at index 2 with Text cd and ReplaceTerm XY gives
        // abXYef.
        xformed = text.Remove(index, match.Text.Length).Insert(index, ReplaceTerm);
        return true;
      }
      return false;
    }

    public bool IsValid()
    {
      // A criteria whose replacement equals its search term counts as invalid.
      return SearchTerm != ReplaceTerm;
    }

    public bool Equals(TextSearchReplaceCriteria other)
    {
      if (other is null) return false;
      return base.Equals(other) &&
             ReplaceTerm == other.ReplaceTerm;
    }

    public override bool Equals(TextSearchCriteria other)
    {
      // simple optimization to avoid double dispatch.
      return other is TextSearchReplaceCriteria c ? Equals(c) : base.Equals(other);
    }

    public override string ToString()
    {
      var buff = new System.Text.StringBuilder("s/");
      buff.Append(SearchTerm);
      buff.Append('/');
      buff.Append(ReplaceTerm);
      // Here g follows a slash, giving s/a/b/g, while a non-regex criteria has no trailing slash,
      // for example s/a/bI when case is ignored.
      if (IsRegex) buff.Append("/g");
      if (!IsCaseSensitive) buff.Append("I");
      return buff.ToString();
    }
  }
#pragma warning restore CA1036
}

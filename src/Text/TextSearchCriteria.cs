/*
 * Describes a search for either a plain string or a regex pattern, with a case-sensitivity flag,
 * and finds its hits in text. Plain searches use the IndexOf and IndicesOf extensions. Regex
 * searches build a new Regex from SearchTerm on every call. Each hit's index becomes a line/column
 * TextPosition inside a TextSearchMatch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Rhino.Runtime.Code.Text
{
  public interface ITextSearchCriteria
  {
    string SearchTerm { get; }
    bool IsRegex { get; }
    bool IsCaseSensitive { get; }
    bool Matches(string text);
    IEnumerable<TextSearchMatch> GetMatches(string text);
  }

  public class TextSearchCriteria : ITextSearchCriteria, IEquatable<TextSearchCriteria>
  {
    /// <summary>
    /// ".*" also matches the empty string, so Matches returns true for any text, empty included.
    /// </summary>
    public static TextSearchCriteria Any { get; } = new TextSearchCriteria(new Regex(".*"), false);
    /// <summary>
    /// The term is empty, and the IndexOf and IndicesOf extensions return nothing for an empty
    /// term, so this criteria matches nothing.
    /// </summary>
    public static TextSearchCriteria None { get; } = new TextSearchCriteria();

    public string SearchTerm { get; } = string.Empty;
    public bool IsRegex { get; }
    public bool IsCaseSensitive { get; }

    protected TextSearchCriteria() { }
    public TextSearchCriteria(string searchTerm, bool isCaseSensitive = false)
    {
      this.SearchTerm = searchTerm ?? string.Empty;
      this.IsRegex = false;
      this.IsCaseSensitive = isCaseSensitive;
    }
    /// <summary>
    /// Only the pattern string is kept and the regex's own options are dropped, so case handling
    /// comes solely from isCaseSensitive.
    /// </summary>
    public TextSearchCriteria(Regex regex, bool isCaseSensitive = false)
    {
      this.SearchTerm = regex.ToString();
      this.IsRegex = true;
      this.IsCaseSensitive = isCaseSensitive;
    }
    public TextSearchCriteria(TextSearchCriteria criteria)
    {
      this.SearchTerm = criteria.SearchTerm;
      this.IsRegex = criteria.IsRegex;
      this.IsCaseSensitive = criteria.IsCaseSensitive;
    }

    /// <summary>
    /// For a regex, returns true at the first successful match. For plain text, uses the
    /// culture-sensitive IndexOf extension.
    /// </summary>
    public bool Matches(string text)
    {
      if (this.IsRegex)
      {
        var regex = (this.IsCaseSensitive)
          ? new Regex(this.SearchTerm)
          : new Regex(this.SearchTerm, RegexOptions.IgnoreCase);
        foreach (Match match in regex.Matches(text))
          if (match.Success)
            return true;
        return false;
      }
      return text.IndexOf(this.SearchTerm, this.IsCaseSensitive) > -1;
    }
    public IEnumerable<TextSearchMatch> GetMatches(string text)
    {
      if (this.IsRegex)
      {
        var regex = (this.IsCaseSensitive)
          ? new Regex(this.SearchTerm)
          : new Regex(this.SearchTerm, RegexOptions.IgnoreCase);
        // Each match index is turned into a position by scanning the text from its start.
        foreach (Match match in regex.Matches(text))
          if (match.Success && text.TryGetPosition(match.Index, out var position))
            yield return new TextSearchMatch(position, this, match.Value);
      }
      else
      {
        foreach (int found in text.IndicesOf(this.SearchTerm, this.IsCaseSensitive))
          if (text.TryGetPosition(found, out var position))
          {
            // Cutting the hit from the source keeps the source's casing when the search ignores
            // case.
            var match = text.Substring(found, this.SearchTerm.Length);
            yield return new TextSearchMatch(position, this, match);
          }
      }
    }

    public static bool operator !=(TextSearchCriteria left, TextSearchCriteria right) => !(left == right);
    public static bool operator ==(TextSearchCriteria left, TextSearchCriteria right) => left is null ? right is null : left.Equals(right);
    public virtual bool Equals(TextSearchCriteria other)
    {
      if (other is null)
        return false;
      return this.IsRegex == other.IsRegex
        && this.IsCaseSensitive == other.IsCaseSensitive
        && this.SearchTerm == other.SearchTerm;
    }
    public override bool Equals(object obj)
    {
      return Equals(obj as TextSearchCriteria);
    }

    /// <summary>
    /// Produces "s/term/" followed by 'g' for a regex and 'I' when case is ignored. For example, a
    /// case-insensitive plain "foo" gives "s/foo/I".
    /// </summary>
    public override string ToString()
    {
      var text = new StringBuilder("s/");
      text.Append(this.SearchTerm);
      text.Append('/');
      if (this.IsRegex)
        text.Append('g');
      if (!this.IsCaseSensitive)
        text.Append("I");
      return text.ToString();
    }
    public override int GetHashCode()
    {
      unchecked
      {
        int hashCode = 17;
        hashCode = hashCode * 23 + this.SearchTerm.GetHashCode();
        hashCode = hashCode * 23 + this.IsRegex.GetHashCode();
        hashCode = hashCode * 23 + this.IsCaseSensitive.GetHashCode();
        return hashCode;
      }
    }
  }
}

using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Text;
using System;
using System.Text.RegularExpressions;

namespace Rhino.Runtime.Code.Languages
{
  /// <summary>
  /// Represents a storage specifier that uses regex pattern to specify from text line.
  /// </summary>
  public sealed class TextLineLanguageSpecifier : StorageDataFilter, ILanguageSpecifier, IEquatable<ILanguageSpecifier>, IEquatable<TextLineLanguageSpecifier>
  {
    private readonly Regex _finder;

    /// <summary>
    /// Gets the language spec.
    /// </summary>
    public LanguageSpec LanguageSpec { get; }

    /// <summary>
    /// Constructs an instance of the <see cref="TextLineLanguageSpecifier"/> class.
    /// </summary>
    /// <param name="finder">The regex finder.</param>
    /// <param name="languageSpec">The language spec to match.</param>
    public TextLineLanguageSpecifier(Regex finder, LanguageSpec languageSpec)
    {
      if (finder is null) throw new ArgumentNullException(nameof(finder));
      if (languageSpec is null) throw new ArgumentNullException(nameof(languageSpec));

      _finder = finder;
      LanguageSpec = languageSpec;
    }

    /// <inheritdoc/>
    public override bool Matches(StorageData data)
    {
      return Specify(data.GetCharacters(), out LanguageSpec _);
    }

    /// <summary>
    /// Determines if the target is contained or represented by the language spec; and, if true, specifies the language spec.
    /// </summary>
    /// <param name="code">The target to determine language spec.</param>
    /// <param name="languageSpec">The specified language spec.</param>
    /// <returns><see langword="true"></see> when the language spec is determined; otherwise, <see langword="false"></see>.</returns>
    public bool Specify(ICode code, out LanguageSpec languageSpec)
    {
      return Specify(code.Text, out languageSpec);
    }
    /// <summary>
    /// Determines if the target is contained or represented by the language spec; and, if true, specifies the language spec.
    /// </summary>
    /// <param name="text">The target to determine language spec.</param>
    /// <param name="languageSpec">The specified language spec.</param>
    /// <returns><see langword="true"></see> when the language spec is determined; otherwise, <see langword="false"></see>.</returns>
    public bool Specify(string text, out LanguageSpec languageSpec)
    {
      if (!string.IsNullOrWhiteSpace(text))
      {
        var ln = TextPosition.Start.LineNumber;
        foreach (var line in text.ToLinesLazy(includeLastEmptyLine: false))
        {
          if (ln >= 32)
            break;

          var match = _finder.Match(line.TrimEnd());
          if (match != null && match.Success)
          {
            languageSpec = LanguageSpec;
            return true;
          }

          ln += 1;
        }
      }

      languageSpec = null;
      return false;
    }

    /// <inheritdoc/>
    public bool Equals(TextLineLanguageSpecifier other)
    {
      if (other is null) return false;

      return _finder.Equals(other._finder) && LanguageSpec.Equals(other.LanguageSpec);
    }
    /// <inheritdoc/>
    public bool Equals(ILanguageSpecifier other) => Equals(other as TextLineLanguageSpecifier);
    /// <inheritdoc/>
    public override bool Equals(IStorageFilter other) => Equals(other as TextLineLanguageSpecifier);
    /// <inheritdoc/>
    public override bool Equals(object obj) => Equals(obj as TextLineLanguageSpecifier);
    /// <inheritdoc/>
    public override int GetHashCode() => _finder.GetHashCode();
  }
}

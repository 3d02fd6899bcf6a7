using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Text;
using System;
using System.Text.RegularExpressions;

namespace Rhino.Runtime.Code.Languages
{
  /// <summary>
  /// Represents a storage specifier that uses regex pattern to specify from text.
  /// </summary>
  public sealed class TextLanguageSpecifier : StorageDataFilter, ILanguageSpecifier, IEquatable<ILanguageSpecifier>, IEquatable<TextLanguageSpecifier>
  {
    private readonly Regex _finder;
    private readonly string _specGroup;

    /// <summary>
    /// Gets a <see cref="TextLanguageSpecifier"/> for language hash-bang like `#! csharp`
    /// </summary>
    public static TextLanguageSpecifier HashBang { get; } = new TextLanguageSpecifier(new Regex("^(\\/\\/)?\\s*?#!\\s+(?<spec>([^:]+))?$", RegexOptions.IgnoreCase), "spec");

    /// <summary>
    /// Constructs a new instance of the <see cref="TextLanguageSpecifier"/> class.
    /// </summary>
    /// <param name="finder"></param>
    /// <param name="specGroupName"></param>
    public TextLanguageSpecifier(Regex finder, string specGroupName)
    {
      if (finder is null) throw new ArgumentNullException(nameof(finder));

      _finder = finder;
      _specGroup = specGroupName;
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
            return LanguageSpec.TryParse(match.Groups[_specGroup].Value ?? string.Empty, out languageSpec);
          }

          ln += 1;
        }
      }

      languageSpec = null;
      return false;
    }

    /// <inheritdoc/>
    public bool Equals(TextLanguageSpecifier other)
    {
      if (other is null) return false;

      return _finder == other._finder;
    }
    /// <inheritdoc/>
    public bool Equals(ILanguageSpecifier other) => Equals(other as TextLanguageSpecifier);
    /// <inheritdoc/>
    public override bool Equals(IStorageFilter other) => Equals(other as TextLanguageSpecifier);
    /// <inheritdoc/>
    public override bool Equals(object obj) => Equals(obj as TextLanguageSpecifier);
    /// <inheritdoc/>
    public override int GetHashCode() => _finder.GetHashCode();
  }
}

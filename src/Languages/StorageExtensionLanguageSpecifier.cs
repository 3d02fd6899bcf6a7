using Rhino.Runtime.Code.Storage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Runtime.Code.Languages
{
  /// <summary>
  /// Represents a storage specifier that uses a <see cref="Storage.StorageExtensionFilter"/>
  /// </summary>
  public sealed class StorageExtensionLanguageSpecifier : StorageExtensionFilter, ILanguageSpecifier, IEquatable<ILanguageSpecifier>, IEquatable<StorageExtensionLanguageSpecifier>
  {
    /// <summary>
    /// Gets the extension language spec.
    /// </summary>
    public LanguageSpec ExtensionSpec { get; }

    /// <summary>
    /// Constructs a new instance of the <see cref="StorageExtensionLanguageSpecifier"/> class.
    /// </summary>
    /// <param name="description"></param>
    /// <param name="extension"></param>
    /// <param name="extensionSpec"></param>
    public StorageExtensionLanguageSpecifier(string description, string extension, LanguageSpec extensionSpec) : base(description, extension)
    {
      if (extensionSpec is null) throw new ArgumentNullException(nameof(extensionSpec));
      ExtensionSpec = extensionSpec;
    }
    /// <summary>
    /// Constructs a new instance of the <see cref="StorageExtensionLanguageSpecifier"/> class.
    /// </summary>
    /// <param name="filter"></param>
    /// <param name="extensionSpec"></param>
    public StorageExtensionLanguageSpecifier(StorageExtensionFilter filter, LanguageSpec extensionSpec) : base(filter)
    {
      if (extensionSpec is null) throw new ArgumentNullException(nameof(extensionSpec));
      ExtensionSpec = extensionSpec;
    }

    /// <summary>
    /// Determines if the target is contained or represented by the language spec; and, if true, specifies the language spec.
    /// </summary>
    /// <param name="icode">The target to determine language spec.</param>
    /// <param name="languageSpec">The specified language spec.</param>
    /// <returns><see langword="true"></see> when the language spec is determined; otherwise, <see langword="false"></see>.</returns>
    public bool Specify(ICode icode, out LanguageSpec languageSpec) => Specify(icode.Uri, out languageSpec);
    /// <summary>
    /// Determines if the target is contained or represented by the language spec; and, if true, specifies the language spec.
    /// </summary>
    /// <param name="uri">The target to determine language spec.</param>
    /// <param name="languageSpec">The specified language spec.</param>
    /// <returns><see langword="true"></see> when the language spec is determined; otherwise, <see langword="false"></see>.</returns>
    public bool Specify(Uri uri, out LanguageSpec languageSpec)
    {
      if (base.Matches(uri))
      {
        languageSpec = ExtensionSpec;
        return true;
      }

      languageSpec = null;
      return false;
    }

    /// <inheritdoc/>
    public bool Equals(StorageExtensionLanguageSpecifier other)
    {
      if (other is null) return false;

      return Extensions.SequenceEqual(other.Extensions) && (ExtensionSpec == other.ExtensionSpec);
    }
    /// <inheritdoc/>
    public bool Equals(ILanguageSpecifier other) => Equals(other as StorageExtensionLanguageSpecifier);
    /// <inheritdoc/>
    public override bool Equals(IStorageFilter other) => Equals(other as StorageExtensionLanguageSpecifier);
    /// <inheritdoc/>
    public override bool Equals(object obj) => Equals(obj as StorageExtensionLanguageSpecifier);
    /// <inheritdoc/>
    public override int GetHashCode() => ExtensionSpec.GetHashCode();

    public static StorageExtensionLanguageSpecifier Python { get; } = new StorageExtensionLanguageSpecifier(PythonFile, LanguageSpec.Python);
    public static StorageExtensionLanguageSpecifier Python2 { get; } = new StorageExtensionLanguageSpecifier(Python2File, LanguageSpec.Python2);
    public static StorageExtensionLanguageSpecifier Python3 { get; } = new StorageExtensionLanguageSpecifier(Python3File, LanguageSpec.Python3);
    public static IEnumerable<StorageExtensionLanguageSpecifier> Python2Specifiers { get; } = new[] { Python, Python2 };
    public static IEnumerable<StorageExtensionLanguageSpecifier> Python3Specifiers { get; } = new[] { Python, Python3 };

    public static StorageExtensionLanguageSpecifier CSharp { get; } = new StorageExtensionLanguageSpecifier(CSharpFile, LanguageSpec.CSharp);
    public static StorageExtensionLanguageSpecifier CSharpScript { get; } = new StorageExtensionLanguageSpecifier(CSharpScriptFile, LanguageSpec.CSharp9);
    public static IEnumerable<StorageExtensionLanguageSpecifier> CSharpSpecifiers { get; } = new[] { CSharp, CSharpScript };

    public static StorageExtensionLanguageSpecifier VisualBasic { get; } = new StorageExtensionLanguageSpecifier(VisualBasicFile, LanguageSpec.VisualBasic);
    public static IEnumerable<StorageExtensionLanguageSpecifier> VisualBasicSpecifiers { get; } = new[] { VisualBasic };

    public static StorageExtensionLanguageSpecifier Markdown { get; } = new StorageExtensionLanguageSpecifier(MarkdownFile, LanguageSpec.Markdown);
    public static IEnumerable<StorageExtensionLanguageSpecifier> MarkdownSpecifiers { get; } = new[] { Markdown };

    public static StorageExtensionLanguageSpecifier PlainTxt { get; } = new StorageExtensionLanguageSpecifier(PlainTxtFile, LanguageSpec.PlainText);
    public static IEnumerable<StorageExtensionLanguageSpecifier> PlainTextSpecifiers { get; } = new[] { PlainTxt };

    public static StorageExtensionLanguageSpecifier JSON { get; } = new StorageExtensionLanguageSpecifier(JSONFile, LanguageSpec.JSON);
    public static IEnumerable<StorageExtensionLanguageSpecifier> JSONSpecifiers { get; } = new[] { JSON };

    public static StorageExtensionLanguageSpecifier Yaml { get; } = new StorageExtensionLanguageSpecifier(YamlFile, LanguageSpec.Yaml);
    public static StorageExtensionLanguageSpecifier Yml { get; } = new StorageExtensionLanguageSpecifier(YmlFile, LanguageSpec.Yaml);
    public static IEnumerable<StorageExtensionLanguageSpecifier> YamlSpecifiers { get; } = new[] { Yaml, Yml };

    public static StorageExtensionLanguageSpecifier GitAttributes { get; } = new StorageExtensionLanguageSpecifier(GitAttributesFile, LanguageSpec.GitDotFile);
    public static StorageExtensionLanguageSpecifier GitConfig { get; } = new StorageExtensionLanguageSpecifier(GitConfigFile, LanguageSpec.GitDotFile);
    public static StorageExtensionLanguageSpecifier GitIgnore { get; } = new StorageExtensionLanguageSpecifier(GitIgnoreFile, LanguageSpec.GitDotFile);
    public static StorageExtensionLanguageSpecifier GitModules { get; } = new StorageExtensionLanguageSpecifier(GitModulesFile, LanguageSpec.GitDotFile);
    public static StorageExtensionLanguageSpecifier GitKeep { get; } = new StorageExtensionLanguageSpecifier(GitKeepFile, LanguageSpec.GitDotFile);
    public static StorageExtensionLanguageSpecifier GitMessage { get; } = new StorageExtensionLanguageSpecifier(GitMessageFile, LanguageSpec.GitDotFile);
    public static IEnumerable<StorageExtensionLanguageSpecifier> GitDotFileSpecifiers { get; } = new[] { GitAttributes, GitConfig, GitIgnore, GitModules, GitKeep, GitMessage };
  }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Languages;

namespace Rhino.Runtime.Code.Storage
{
  public class StorageExtensionFilter : StorageFilter,
                                        IStorageExtensionFilter,
                                        IEquatable<IStorageExtensionFilter>
  {
    /// <summary>
    ///   A filter that accepts anything, i.e. it matches agains '*'
    /// </summary>
    public static IStorageExtensionFilter Any { get; } = new StorageExtensionFilter("Any (*.*)", "*");

    /// <summary>
    ///   Returns a filter that can accept any languages
    /// </summary>
    public static IStorageExtensionFilter AnyLanguage()
    {
      return CreateAny(OfLanguages());
    }

    /// <summary>
    ///   Returns a filter that can accept any languages that can be executed
    /// </summary>
    public static IStorageExtensionFilter AnyExecutableLanguage()
    {
      return CreateAny(OfExecutableLanguages());
    }

    /// <summary>
    ///   Returns a filter that can accept any of the specified <paramref name="languages" />
    /// </summary>
    public static IStorageExtensionFilter AnyOfLanguage(IEnumerable<ILanguage> languages)
    {
      return CreateAny(languages.SelectMany(l => l.StorageFilters.OfType<IStorageExtensionFilter>()));
    }

    /// <summary>
    ///   Returns a filter that can accept any of the specified <paramref name="lang" />
    /// </summary>
    /// <param name="lang"> </param>
    public static IStorageExtensionFilter AnyOfLanguage(ILanguage lang)
    {
      return CreateAny(lang.StorageFilters.OfType<IStorageExtensionFilter>(), $"Any {lang.Id.Name} (*.*)");
    }

    /// <summary>
    ///   Returns a new <see cref="IStorageExtensionFilter" /> enumeration for languages in the current <see cref="LanguageRegistry" />
    /// </summary>
    public static IEnumerable<IStorageExtensionFilter> OfLanguages()
    {
      foreach (var language in RhinoCode.Languages.QueryAwaiting())
      foreach (var specifier in language.Specifiers.OfType<IStorageExtensionFilter>())
        yield return specifier;

      foreach (var language in RhinoCode.Languages)
      foreach (var specifier in language.StorageFilters.OfType<IStorageExtensionFilter>())
        yield return specifier;
    }

    /// <summary>
    ///   Returns a new <see cref="IStorageExtensionFilter" /> enumeration for any <see cref="ILanguage" /> in the current <see cref="LanguageRegistry" /> that is capable of being executed
    /// </summary>
    public static IEnumerable<IStorageExtensionFilter> OfExecutableLanguages()
    {
      foreach (var language in RhinoCode.Languages.QueryAwaiting())
        {
          if (!language.Capabilities.CanExecute) continue;
          foreach (var specifier in language.Specifiers.OfType<IStorageExtensionFilter>())
            yield return specifier;
        }

      foreach (var language in RhinoCode.Languages)
        {
          if (!language.Capabilities.CanExecute) continue;
          foreach (var specifier in language.StorageFilters.OfType<IStorageExtensionFilter>())
            yield return specifier;
        }
    }

    protected const string STR_WILDCARD = "*";

    private static IStorageExtensionFilter CreateAny(IEnumerable<IStorageExtensionFilter> filters,
                                                     string description = "Any Language (*.*)")
    {
      var set = new HashSet<string>();
      foreach (var filter in filters)
      foreach (var extension in filter.Extensions)
        set.Add(extension);

      return new StorageExtensionFilter(description, set);
    }

    public IEnumerable<string> Extensions { get; }

    /// <summary>
    ///   Creates a new <see cref="StorageExtensionFilter" />
    /// </summary>
    /// <param name="description"> A string the provides a description of the filter </param>
    /// <param name="extension"> a string that indicates the filter extension, i.e. 'cs' </param>
    public StorageExtensionFilter(string description, string extension)
      : base(description, false)
    {
      Extensions = new[] { extension };
    }

    /// <summary>
    ///   Creates a new <see cref="StorageExtensionFilter" />
    /// </summary>
    /// <param name="description"> A string the provides a description of the filter </param>
    /// <param name="readOnly"> Indicates whether or not the filter can be used to store a resource </param>
    /// <param name="extension"> a string that indicates the filter extension, i.e. 'cs' </param>
    public StorageExtensionFilter(string description, bool readOnly, string extension)
      : base(description, readOnly)
    {
      Extensions = new[] { extension };
    }

    /// <summary>
    ///   Creates a new <see cref="StorageExtensionFilter" />
    /// </summary>
    /// <param name="description"> A string the provides a description of the filter </param>
    /// <param name="extensions"> an <see cref="IEnumerable{T}" /> of strings that indicate the filter extensions, i.e. 'cs' </param>
    public StorageExtensionFilter(string description, IEnumerable<string> extensions)
      : base(description, false)
    {
      var exts = extensions.Select(e => e.ToLower()).ToArray();
      if (exts.Length is 0) throw new ArgumentException(nameof(extensions));

      Extensions = exts;
    }

    /// <summary>
    ///   Creates a new <see cref="StorageExtensionFilter" />
    /// </summary>
    /// <param name="description"> A string the provides a description of the filter </param>
    /// <param name="readOnly"> Indicates whether or not the filter can be used to store a resource </param>
    /// <param name="extensions"> an <see cref="IEnumerable{T}" /> of strings that indicate the filter extensions, i.e. 'cs' </param>
    public StorageExtensionFilter(string description, bool readOnly, IEnumerable<string> extensions)
      : base(description, readOnly)
    {
      var exts = extensions.Select(e => e.ToLower()).ToArray();
      if (exts.Length is 0) throw new ArgumentException(nameof(extensions));

      Extensions = exts;
    }

    /// <summary>
    ///   Creates a new <see cref="StorageExtensionFilter" />
    /// </summary>
    /// <param name="description"> A string the provides a description of the filter </param>
    /// <param name="extensions"> an array of strings that indicate the filter extensions, i.e. 'cs' </param>
    public StorageExtensionFilter(string description, params string[] extensions)
      : this(description, extensions.AsEnumerable())
    {
    }

    /// <summary>
    ///   Creates a new <see cref="StorageExtensionFilter" />
    /// </summary>
    /// <param name="description"> A string the provides a description of the filter </param>
    /// <param name="readOnly"> Indicates whether or not the filter can be used to store a resource </param>
    /// <param name="extensions"> an array of strings that indicate the filter extensions, i.e. 'cs' </param>
    public StorageExtensionFilter(string description, bool readOnly, params string[] extensions)
      : this(description, readOnly, extensions.AsEnumerable())
    {
    }

    /// <summary>
    ///   Creates a new <see cref="StorageExtensionFilter" />
    /// </summary>
    /// <param name="filter"> a <see cref="StorageExtensionFilter" /> to copy into thisand </param>
    public StorageExtensionFilter(StorageExtensionFilter filter)
      : base(filter)
    {
      Extensions = filter.Extensions.ToArray();
    }

    public override bool Matches(IStorage storage)
    {
      return Matches(storage.Title) || Matches(storage.Uri);
    }

    public bool Matches(string title)
    {
      if (string.IsNullOrWhiteSpace(title)) return false;
      return Extensions.Any(e => HasExtension(e, title.ToString().ToLower()));
    }

    public bool Matches(Uri uri)
    {
      if (uri is null) return false;
      return Extensions.Any(e => HasExtension(e, uri.ToString().ToLower()));
    }

    private bool HasExtension(string e, string text)
    {
      if (e is STR_WILDCARD) return true;
      return text.EndsWith($".{e}", StringComparison.OrdinalIgnoreCase);
    }

    public bool Equals(IStorageExtensionFilter other)
    {
      if (other is null) return false;
      return Extensions.SequenceEqual(other.Extensions);
    }

    public override bool Equals(IStorageFilter other)
    {
      return Equals(other as IStorageExtensionFilter);
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as IStorageExtensionFilter);
    }

    public override int GetHashCode()
    {
      int hash = 17;
      foreach (var extension in Extensions)
        hash = unchecked(hash * 31 + (extension?.GetHashCode() ?? 0));
      return hash;
    }

    public static StorageExtensionFilter PythonFile { get; } = new StorageExtensionFilter("Python (*.py)", "py");
    public static StorageExtensionFilter Python2File { get; } = new StorageExtensionFilter("Python 2 (*.py2)", "py2");
    public static StorageExtensionFilter Python3File { get; } = new StorageExtensionFilter("Python 3 (*.py3)", "py3");

    public static IEnumerable<StorageExtensionFilter> Python2FileFilters { get; } = new[] { PythonFile, Python2File };
    public static IEnumerable<StorageExtensionFilter> Python3FileFilters { get; } = new[] { PythonFile, Python3File };

    public static StorageExtensionFilter CSharpFile { get; } = new StorageExtensionFilter("C# (*.cs)", "cs");
    public static StorageExtensionFilter CSharpScriptFile { get; } =
      new StorageExtensionFilter("C# Script (*.csx)", "csx");

    public static IEnumerable<StorageExtensionFilter> CSharpFileFilters { get; } = new[] { CSharpFile, CSharpScriptFile };

    public static StorageExtensionFilter VisualBasicFile { get; } =
      new StorageExtensionFilter("VisualBasic (*.vb)", "vb");

    public static IEnumerable<StorageExtensionFilter> VisualBasicFileFilters { get; } = new[] { VisualBasicFile };

    public static StorageExtensionFilter MarkdownFile { get; } = new StorageExtensionFilter("Markdown (*.md)", "md");
    public static IEnumerable<StorageExtensionFilter> MarkdownFileFilters { get; } = new[] { MarkdownFile };

    public static StorageExtensionFilter PlainTxtFile { get; } = new StorageExtensionFilter("Plain Text (*.txt)", "txt");
    public static IEnumerable<StorageExtensionFilter> PlainTextFileFilters { get; } = new[] { PlainTxtFile };

    public static StorageExtensionFilter JSONFile { get; } = new StorageExtensionFilter("JSON (*.json)", "json");
    public static IEnumerable<StorageExtensionFilter> JSONFileFilters { get; } = new[] { JSONFile };

    public static StorageExtensionFilter YamlFile { get; } = new StorageExtensionFilter("Yaml (*.yaml)", "yaml");
    public static StorageExtensionFilter YmlFile { get; } = new StorageExtensionFilter("Yaml (*.yml)", "yml");

    public static IEnumerable<StorageExtensionFilter> YamlFileFilters { get; } = new[] { YamlFile, YmlFile };

    #region Git Files

    public static StorageExtensionFilter GitAttributesFile { get; } =
      new StorageExtensionFilter("Git Attributes (*.gitattributes)", "gitattributes");

    public static StorageExtensionFilter GitConfigFile { get; } =
      new StorageExtensionFilter("Git Config (*.gitconfig)", "gitconfig");

    public static StorageExtensionFilter GitIgnoreFile { get; } =
      new StorageExtensionFilter("Git Ignore (*.gitignore)", "gitignore");

    public static StorageExtensionFilter GitModulesFile { get; } =
      new StorageExtensionFilter("Git Modules (*.gitmodules)", "gitmodules");

    public static StorageExtensionFilter GitKeepFile { get; } = new StorageExtensionFilter("Git Keep (*.gitkeep)", "gitkeep");

    public static StorageExtensionFilter GitMessageFile { get; } =
      new StorageExtensionFilter("Git Message (*.gitmessage)", "gitmessage");

    public static IEnumerable<StorageExtensionFilter> GitDotFileFilters { get; } = new[]
                                                                                   {
                                                                                     GitAttributesFile,
                                                                                     GitConfigFile,
                                                                                     GitIgnoreFile,
                                                                                     GitModulesFile,
                                                                                     GitKeepFile,
                                                                                     GitMessageFile
                                                                                   };


    #endregion
  }
}

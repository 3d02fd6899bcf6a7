using System.Collections.Immutable;
using System.Linq;

using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Editing;

/// <summary>
/// Represents an editor library.
/// </summary>
public abstract partial class EditorLibrary : IFastLibrary, IEquatable<ILibrary>
{
  #region members

  private static readonly Uri s_rootUri = StorageExtensions.EmptyUri;

  protected readonly EditorLibraryPath m_root;
  private readonly Dictionary<Uri, EditorLibraryPath> _paths;
  private readonly EditorLibraryPath _emptyShelf;

  #endregion

  #region ctor

  /// <summary>
  /// Initializes a new instance of the <see cref="EditorLibrary"/> class.
  /// </summary>
  /// <param name="baseUri">The base URI that all paths and codes in the library should share.</param>
  /// <exception cref="ArgumentNullException"/>
  protected EditorLibrary(Uri baseUri)
    : this(baseUri, new EditorLibraryPath(EditorLibraryKind.Module, StorageExtensions.EmptyUri, null, EditorLibraryAttribute.Empty))
  {
  }

  protected EditorLibrary(Uri baseUri, EditorLibraryPath root)
  {
    Base = baseUri ?? throw new ArgumentNullException(nameof(baseUri));
    m_root = root ?? throw new ArgumentNullException(nameof(root));
    _paths = new Dictionary<Uri, EditorLibraryPath> { [root.Uri] = root };
    _emptyShelf = new EditorLibraryPath(EditorLibraryKind.Module, s_rootUri, EditorLibraryCard.Empty);
  }

  protected EditorLibrary()
    : this(s_rootUri)
  {
  }

  #endregion

  #region factory

  /// <summary>
  /// Gets the library provided by the latest ready language matching <paramref name="languageSpec"/>.
  /// </summary>
  /// <param name="languageSpec">The language to query.</param>
  /// <returns>The library, or null if none is available.</returns>
  public static EditorLibrary FromLanguage(LanguageSpec languageSpec)
  {
    ILanguage language = RhinoCode.Languages.QueryLatest(languageSpec);
    if (language != null && language.Status.IsReady)
    {
      EditorLibrary library = language.Support.GetLibrary();
      if (library != null)
        return library;
    }

    return null;
  }

  /// <summary>
  /// Gets the named library provided by the latest ready language matching <paramref name="languageSpec"/>.
  /// </summary>
  /// <param name="languageSpec">The language to query.</param>
  /// <param name="libraryName">The name of the library.</param>
  /// <returns>The library, or null if none is available.</returns>
  public static EditorLibrary FromLanguage(LanguageSpec languageSpec, string libraryName)
  {
    ILanguage language = RhinoCode.Languages.QueryLatest(languageSpec);
    if (language != null && language.Status.IsReady)
    {
      EditorLibrary library = language.Support.GetLibrary(libraryName);
      if (library != null)
        return library;
    }

    return null;
  }

  #endregion

  #region interface

  /// <inheritdoc cref="EditorLibraryPath.Paths"/>
  public IEnumerable<EditorLibraryPath> Paths
  {
    get
    {
      yield return m_root;
      foreach (var path in GetPaths(m_root))
        yield return path;
    }
  }

  /// <summary>
  /// Expands the given path.
  /// </summary>
  public abstract void Expand(EditorLibraryPath path);

  /// <summary>
  /// Expands the given path using the given filter.
  /// </summary>
  public abstract void Expand(EditorLibraryPath path, EditorLibraryFilter filter);

  /// <inheritdoc cref="EditorLibraryPath.IsExpanded"/>
  public bool IsExpanded(EditorLibraryPath path) => path.IsExpanded;

  bool IFastLibrary.IsExpanded(ILibraryPath path)
  {
    if (TryFindPath(path, out var epath))
      return epath.IsExpanded;

    return false;
  }

  void IFastLibrary.Expand(ILibraryPath path)
  {
    if (path is EditorLibraryPath epath)
      Expand(epath);
    else
      throw new ArgumentTypeException(nameof(path), typeof(EditorLibraryPath));
  }

  void IFastLibrary.Expand(ILibraryPath path, ILibraryFilter filter)
  {
    if (!(path is EditorLibraryPath epath))
      throw new ArgumentTypeException(nameof(path), typeof(EditorLibraryPath));
    if (!(filter is EditorLibraryFilter efilter))
      throw new ArgumentTypeException(nameof(filter), typeof(EditorLibraryFilter));
    Expand(epath, efilter);
  }

  /// <summary>
  /// Reduces the given path.
  /// </summary>
  public abstract void Reduce(EditorLibraryPath path);

  void IFastLibrary.Reduce(ILibraryPath path)
  {
    if (path is EditorLibraryPath epath)
      Reduce(epath);
    else
      throw new ArgumentTypeException(nameof(path), typeof(EditorLibraryPath));
  }

  /// <summary>
  /// Gets the URI of this library.
  /// </summary>
  public Uri Base { get; protected set; }

  LanguageSpec ILibrary.LanguageSpec { get; }

  IEnumerable<ILibraryPath> ILibrary.GetPaths() => _paths.Values; // implicit conversion to interface

  IEnumerable<ICode> ILibrary.GetCodes()
  {
    foreach (var path in _paths.Values)
    {
      foreach (var entry in path.Entries)
        yield return entry;
    }
  }

  IEnumerable<ICode> ILibrary.GetCodes(ILibraryPath path)
  {
    if (TryFindPath(path, out var epath))
    {
      foreach (var entry in epath.Entries)
        yield return entry;
    }
  }

  ILibraryShelf ILibrary.Traverse() => m_root;

  ILibraryShelf ILibrary.Traverse(ILibraryPath path)
  {
    if (TryFindPath(path, out var epath))
      return epath;
    return _emptyShelf;
  }

  bool ILibrary.ContainsCode(ICode code) => ((ILibrary)this).GetCodes().Any(c => c.Equals(code));

  bool ILibrary.ContainsCode(Guid id) => ((ILibrary)this).GetCodes().Any(c => c.Id == id);

  ICode ILibrary.FindCode(ICode code) => ((ILibrary)this).GetCodes().FirstOrDefault(c => c.Equals(code));

  ICode ILibrary.FindCode(Guid id) => ((ILibrary)this).GetCodes().FirstOrDefault(c => c.Id == id);

  bool ILibrary.Events { get; set; } = false;

  LibraryEventFilter ILibrary.EventsFilter { get; set; } = default;

  public event LibraryEventHandler Changed;

  #endregion

  #region private helpers

  private bool TryFindPath(ILibraryPath path, out EditorLibraryPath epath)
  {
    epath = null;
    var p = Paths.FirstOrDefault(p => p.Equals(path));
    if (p != null)
    {
      epath = p;
      return true;
    }
    return false;
  }

  private IEnumerable<EditorLibraryPath> GetPaths(EditorLibraryPath path)
  {
    foreach (var p in path.Paths)
    {
      yield return p;

      foreach (var pp in GetPaths(p))
        yield return pp;
    }
  }

  protected void OnLibraryChanged()
  {
    _paths.Clear();
    foreach (var path in Paths)
      _paths[path.Uri] = path;
    Changed?.Invoke(this);
  }

  #endregion

  #region ILibrary

  string ILibrary.Signature => Name.ComputeSignature();

  public bool Equals(ILibrary other) => other is null ? false : (this as ILibrary).Signature == other.Signature;

  #endregion

  #region ISerializable

  public void Read(IReader reader)
  {
    this.Base = reader.ReadUri("base");
    this.Name = reader.ReadString("name");

    if (reader.TryReadVersion("version", out var version))
      this.Version = version;
  }

  public void Write(IWriter writer)
  {
    writer.WriteUri("base", Base);
    writer.WriteString("name", Name);

    if (Version is System.Version v && v != new System.Version())
      writer.WriteVersion("version", v);
  }

  #endregion

  #region types

  /// <summary>
  /// Defines the editable interface of an <see cref="EditorLibraryPath"/>.
  /// </summary>
  protected internal interface IEditorLibraryPath : ILibraryShelf, ISerializable, IEquatable<ILibraryShelf>, ILibraryPath, IEquatable<ILibraryPath>, IEnumerable<EditorLibraryEntry>
  {
    void Add(EditorLibraryPath path);

    void Add(EditorLibraryEntry entry);

    void Remove(EditorLibraryPath entry);

    void Remove(EditorLibraryEntry entry);

    void Reset();
  }

  #endregion

  /// <summary>
  /// The name of this library.
  /// </summary>
  public string Name { get; protected set; }

  /// <summary>
  /// The version of this library.
  /// </summary>
  public Version Version { get; protected set; }

  /// <summary>
  /// Gets whether this library is a legacy library.
  /// </summary>
  public bool IsLegacy { get; protected set; } = false;
}

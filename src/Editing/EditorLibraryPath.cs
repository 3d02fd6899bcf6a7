using System.Collections;
using System.Linq;

using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Editing;

/// <summary>
/// Represents a (possibly empty) common kind of stuff in an <see cref="EditorLibrary"/>.
/// </summary>
public sealed partial class EditorLibraryPath : EditorLibrary.IEditorLibraryPath
{
  /// <summary>
  /// Gets the parent path if any.
  /// </summary>
  public EditorLibraryPath Parent { get; } = default!;

  /// <summary>
  /// Gets the title of this source path.
  /// </summary>
  public string Title { get; } = default!;

  /// <summary>
  /// Gets the kind of objects contained in this path.
  /// </summary>
  public EditorLibraryKind Kind { get; private set; } = default;

  /// <summary>
  /// Gets the attributes of this path.
  /// </summary>
  public EditorLibraryAttribute Attributes { get; private set; } = default;

  /// <summary>
  /// Gets the card attached to this path.
  /// </summary>
  public EditorLibraryCard Card { get; private set; } = default!;

  /// <summary>
  /// <see langword="true"/> if this path has readable entries, <see langword="false"/> otherwise.
  /// </summary>
  public bool IsExpanded => this.Paths.Any() || this.Entries.Any();

  private readonly HashSet<EditorLibraryPath> _paths;
  private readonly HashSet<EditorLibraryEntry> _entries;

  /// <summary>
  /// Initializes a new instance of the <see cref="EditorLibraryPath"/> class.
  /// </summary>
  /// <param name="kind">The kind of the new path.</param>
  /// <param name="uri">The uri of the new path.</param>
  /// <param name="title">The name of the new path.</param>
  /// <param name="card">The card attached to the new path.</param>
  /// <param name="attributes">The attributes of this new path.</param>
  public EditorLibraryPath(EditorLibraryKind kind, Uri uri, string title, EditorLibraryCard card = default!, EditorLibraryAttribute attributes = default) : this(kind, uri, card, attributes)
  {
    this.Title = title;
  }

  public EditorLibraryPath(EditorLibraryKind kind, Uri uri, EditorLibraryCard card, EditorLibraryAttribute attributes)
  {
    this.Kind = kind;
    this.Uri = uri ?? throw new ArgumentNullException(nameof(uri));
    this.Title = card?.Title;
    this.Card = card ?? EditorLibraryCard.Empty;
    this.Attributes = attributes;
    this.IsRoot = EditorLibraryKind.Module == kind;
    _paths = new HashSet<EditorLibraryPath>();
    _entries = new HashSet<EditorLibraryEntry>();
  }

  public EditorLibraryPath(EditorLibraryKind kind, Uri uri, EditorLibraryCard card) : this(kind, uri, card, EditorLibraryAttribute.Empty)
  {
  }

  void EditorLibrary.IEditorLibraryPath.Add(EditorLibraryPath path) => _paths.Add(path);

  void EditorLibrary.IEditorLibraryPath.Add(EditorLibraryEntry entry) => _entries.Add(entry);

  void EditorLibrary.IEditorLibraryPath.Remove(EditorLibraryPath path) => _paths.Remove(path);

  void EditorLibrary.IEditorLibraryPath.Remove(EditorLibraryEntry entry) => _entries.Remove(entry);

  void EditorLibrary.IEditorLibraryPath.Reset() { _paths.Clear(); _entries.Clear(); }

  /// <summary>
  /// Gets a read-only list of child paths.
  /// </summary>
  public IReadOnlyCollection<EditorLibraryPath> Paths => _paths;

  /// <summary>
  /// Gets a read-only list of child entries.
  /// </summary>
  public IReadOnlyCollection<EditorLibraryEntry> Entries => _entries;

  #region ILibraryShelf
  ILibraryPath ILibraryShelf.Path => this; // implicit convertion to ILibraryPath

  IEnumerable<ILibraryPath> ILibraryShelf.GetPaths() => Paths;

  IEnumerable<ICode> ILibraryShelf.GetCodes() => Entries;

  public bool Equals(ILibraryShelf? other) { if (other is null) return false; return (this as ILibraryShelf).Path.Equals(other.Path); }

  public Uri Uri { get; }

  LanguageSpec ILibraryPath.LanguageSpec { get; }

  public bool IsBaseOf(ILibraryPath path) { if (IsRoot) return true; return path.Uri.GetBaseUri().Equals(this.Uri); }

  public bool IsParentOf(ILibraryPath path) => path.Uri.GetParentUri().Equals(this.Uri);

  public bool IsRoot { get; private set; }

  public bool Equals(ILibraryPath? other) { if (other is null) return false; return Uri == other.Uri; }

  #endregion

  #region IEnumerable

  IEnumerator IEnumerable.GetEnumerator()  => GetEnumerator();

  public IEnumerator<EditorLibraryEntry> GetEnumerator() => Entries.GetEnumerator();

  #endregion

  #region ISerializable

  public void Read(IReader reader) { }

  public void Write(IWriter writer) { }

  #endregion
}

using Rhino.Runtime.Code.Text;

using System.Text.RegularExpressions;

namespace Rhino.Runtime.Code.Editing;

/// <summary>
/// Defines a filter for an <see cref="EditorLibraryEntry"/>.
/// </summary>
public class EditorLibraryFilter : LibraryFilter, IEquatable<EditorLibraryFilter>
{
  /// <summary>
  /// Any entry, no filtering at all.
  /// </summary>
  static public EditorLibraryFilter AnyEntry { get; } = new EditorLibraryFilter();

  protected EditorLibraryKind m_kind = (EditorLibraryKind)(ushort.MaxValue);

  /// <summary>
  /// For internal use only.
  /// </summary>
  protected EditorLibraryFilter() { }

  /// <summary>
  /// Initializes a new instance of the <see cref="EditorLibraryFilter"/> class.
  /// </summary>
  /// <param name="term">The text pattern that an entry name must match.</param>
  /// <param name="caseSensitive">Whether the comparison should be case sensitive or not.</param>
  public EditorLibraryFilter
  (
    string term,
    bool caseSensitive = false
  )
  {
    if (term is null)
      throw new ArgumentNullException(nameof(term));

    m_criteria = new TextSearchCriteria(term, caseSensitive);
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="EditorLibraryFilter"/> class.
  /// </summary>
  /// <param name="term">The text pattern that an entry name must match.</param>
  /// <param name="kind">The kind of library entry to search for.</param>
  /// <param name="caseSensitive">Whether the comparison should be case sensitive or not.</param>
  public EditorLibraryFilter
  (
    string term,
    EditorLibraryKind kind,
    bool caseSensitive = false
  ) : this(term, caseSensitive) => m_kind = kind;

  /// <summary>
  /// Initializes a new instance of the <see cref="EditorLibraryFilter"/> class.
  /// </summary>
  /// <param name="regex">the regex to use for comparison.</param>
  /// <param name="caseSensitive">Whether the comparison should be case sensitive or not.</param>
  public EditorLibraryFilter
  (
    Regex regex,
    bool caseSensitive = false
  )
  {
    m_criteria = new TextSearchCriteria(regex, caseSensitive);
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="EditorLibraryFilter"/> class.
  /// </summary>
  /// <param name="regex">the regex to use for comparison.</param>
  /// <param name="kind">The kind of library entry to search for.</param>
  /// <param name="caseSensitive">Whether the comparison should be case sensitive or not.</param>
  public EditorLibraryFilter
  (
    Regex regex,
    EditorLibraryKind kind,
    bool caseSensitive = false
  ) : this(regex, caseSensitive) => m_kind = kind;

  /// <summary>
  /// Initializes a new instance of the <see cref="EditorLibraryFilter"/> class.
  /// </summary>
  /// <param name="criteria">The search criteria.</param>
  public EditorLibraryFilter
  (
    TextSearchCriteria criteria
  ) => m_criteria = criteria;

  /// <summary>
  /// Initializes a new instance of the <see cref="EditorLibraryFilter"/> class.
  /// </summary>
  /// <param name="criteria">The search criteria.</param>
  /// <param name="kind">The kind of library entry to search for.</param>
  public EditorLibraryFilter
  (
    TextSearchCriteria criteria,
    EditorLibraryKind kind
  ) : this(criteria) => m_kind = kind;

  #region EditorLibrary specifics

  /// <summary>
  /// <see langword="true"/> if the filter allows objects of <paramref name="kind"/>, <see langword="false"/> otherwise.
  /// </summary>
  /// <param name="kind">The kind to test.</param>
  public bool MatchesKind(EditorLibraryKind kind) => m_kind.HasFlag(kind);

  /// <summary>
  /// <see langword="true"/> if the filter allows object of this name, <see langword="false"/> otherwise.
  /// </summary>
  public bool Matches(string entryName) => m_criteria.Matches(entryName);

  #endregion

  #region ILibraryFilter

  public override bool Matches(ILibraryPath path)
  {
    if (path is EditorLibraryPath epath)
      return MatchesKind(epath.Kind) && base.Matches(epath);
    else
      return base.Matches(path);
  }

  public override bool Matches(ICode code)
  {
    if (code is EditorLibraryEntry eentry)
      return MatchesKind(eentry.Kind) && base.Matches(eentry);
    else
      return base.Matches(code);
  }

  #endregion

  #region filter composition

  public static EditorLibraryFilter operator |
  (
    EditorLibraryFilter filter,
    EditorLibraryKind kind
  ) => new EditorLibraryFilter(filter.m_criteria, filter.m_kind | kind);

  public bool Equals(EditorLibraryFilter? other) => base.Equals(other) && m_kind == other.m_kind;

  public override bool Equals(object? obj) => (this as IEquatable<EditorLibraryFilter>).Equals(obj as EditorLibraryFilter);

  public override int GetHashCode() => m_kind.GetHashCode();

  #endregion
}

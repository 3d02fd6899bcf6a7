using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Editing;

/// <summary>
/// Represents a card that is attached to any <see cref="EditorLibraryPath"/>.
/// </summary>
public sealed class EditorLibraryCard
{
  /// <summary>
  /// An empty card, convenient for not null assertation.
  /// </summary>
  public static EditorLibraryCard Empty { get; } = new EditorLibraryCard();

  /// <summary>
  /// Gets the title of this card.
  /// </summary>
  public string Title { get; private set; } = default;

  /// <summary>
  /// Gets the description of this card.
  /// </summary>
  public string Description { get; private set; } = default;

  /// <summary>
  /// Gets a set of links (e.g. websites addresses) to property bind help information to the card.
  /// </summary>
  public UriSet HelpURL { get; private set; } = default;

  [DataConstructor] private EditorLibraryCard() { }
  
  /// <summary>
  /// Initializes a new instance of the <see cref="EditorLibraryCard"/> class.
  /// </summary>
  /// <param name="title">The title of this card.</param>
  /// <param name="description">The description of this card, defaults to <see cref="string.Empty"/> if empty or null.</param>
  /// <param name="helpUri">A set of links (e.g. websites addresses, defaults to null. </param>
  public EditorLibraryCard
  (
    string title,
    string? description = null,
    UriSet? helpUri = null
  )
  {
    if (string.IsNullOrEmpty(title))
      throw new ArgumentNullException(nameof(title));

    Title = title;
    Description = (description?.Trim() ?? string.Empty) + System.Environment.NewLine;
    HelpURL = helpUri;
  }
}

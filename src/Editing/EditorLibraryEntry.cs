using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Editing;

/// <summary>
/// Describes a single <see cref="Template"/> in a <see cref="EditorLibrary"/>.
/// </summary>
public class EditorLibraryEntry : Template
{
  /// <inheritdoc/>
  public override Code CreateCode() => null;

  /// <summary>
  /// Gets the kind of this entry.
  /// </summary>
  public EditorLibraryKind Kind { get; private set; } = default;

  /// <summary>
  /// Gets the attributes attached to this entry.
  /// </summary>
  public EditorLibraryAttribute Attributes { get; private set; } = default;

  /// <summary>
  /// Gets the card attached to this entry.
  /// </summary>
  public EditorLibraryCard Card { get; private set; } = EditorLibraryCard.Empty;

  [DataConstructor]
  private EditorLibraryEntry() { }

  /// <summary>
  /// Initializes a new instance of the <see cref="EditorLibraryEntry"/> class.
  /// </summary>
  /// <param name="library">The library this entry represents.</param>
  /// <param name="card">The card attached to this entry.</param>
  /// <param name="attributes">The attributes of this entry.</param>
  public EditorLibraryEntry
  (
    EditorLibrary library,
    EditorLibraryCard? card = default,
    EditorLibraryAttribute attributes = EditorLibraryAttribute.Empty
  )
  {
    Kind = EditorLibraryKind.Module;
    this.Title = library.Name;
    this.Uri = library.Base;
    this.Card = card ?? EditorLibraryCard.Empty;
    this.Attributes = attributes;
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="EditorLibraryEntry"/> class.
  /// </summary>
  /// <param name="kind">The kind of the new entry.</param>
  /// <param name="uri">The uri of the new entry.</param>
  /// <param name="name">The name of the new entry.</param>
  /// <param name="card">The card attached to this entry.</param>
  /// <param name="attributes">The attributes of this entry.</param>
  public EditorLibraryEntry
  (
    EditorLibraryKind kind,
    Uri uri,
    string name,
    EditorLibraryCard? card = default,
    EditorLibraryAttribute attributes = EditorLibraryAttribute.Empty
  )
  {
    if (uri is null)
      throw new ArgumentNullException(nameof(uri));

    Kind = kind;
    this.Title = name;
    this.Uri = uri;
    this.Card = card ?? EditorLibraryCard.Empty;
    this.Attributes = attributes;
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="EditorLibraryEntry"/> class.
  /// </summary>
  /// <param name="ctorInfo">The constructor to represent.</param>
  /// <param name="uri">The uri of the new entry.</param>
  /// <param name="card">The card attached to this entry.</param>
  /// <param name="attributes">The attributes of this entry.</param>
  public EditorLibraryEntry
  (
    System.Reflection.ConstructorInfo ctorInfo,
    Uri uri,
    EditorLibraryCard? card = default,
    EditorLibraryAttribute attributes = EditorLibraryAttribute.Empty
  )
  {
    Kind = EditorLibraryKind.Constructor;
    this.Title = ctorInfo.GetCtorRepr(false);
    this.Uri = uri;
    this.Card = card ?? EditorLibraryCard.Empty;
    this.Attributes = attributes;
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="EditorLibraryEntry"/> class.
  /// </summary>
  /// <param name="methodInfo">The method to represent.</param>
  /// <param name="uri">The uri of the new entry.</param>
  /// <param name="card">The card attached to this entry.</param>
  /// <param name="attributes">The attributes of this entry.</param>
  public EditorLibraryEntry
  (
    System.Reflection.MethodInfo methodInfo,
    Uri uri,
    EditorLibraryCard? card = default,
    EditorLibraryAttribute attributes = EditorLibraryAttribute.Empty
  )
  {
    Kind = EditorLibraryKind.Method;
    this.Title = methodInfo.GetMethodRepr(false);
    this.Uri = uri;
    this.Card = card ?? EditorLibraryCard.Empty;
    this.Attributes = attributes;
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="EditorLibraryEntry"/> class.
  /// </summary>
  /// <param name="fieldInfo">The field to represent.</param>
  /// <param name="uri">The uri of the new entry.</param>
  /// <param name="card">The card attached to this entry.</param>
  /// <param name="attributes">The attributes of this entry.</param>
  public EditorLibraryEntry
  (
    System.Reflection.FieldInfo fieldInfo,
    Uri uri,
    EditorLibraryCard? card = default,
    EditorLibraryAttribute attributes = EditorLibraryAttribute.Empty
  ) : this(EditorLibraryKind.Field, uri, fieldInfo.GetFieldRepr(false), card, attributes) { }

  /// <summary>
  /// Initializes a new instance of the <see cref="EditorLibraryEntry"/> class.
  /// </summary>
  /// <param name="propInfo">The property to represent.</param>
  /// <param name="uri">The uri of the new entry.</param>
  /// <param name="card">The card attached to this entry.</param>
  /// <param name="attributes">The attributes of this entry.</param>
  public EditorLibraryEntry
  (
    System.Reflection.PropertyInfo propInfo,
    Uri uri,
    EditorLibraryCard? card = default,
    EditorLibraryAttribute attributes = EditorLibraryAttribute.Empty
  ) : this(EditorLibraryKind.Property, uri, propInfo.GetPropRepr(false), card, attributes) { }

  /// <summary>
  /// Initializes a new instance of the <see cref="EditorLibraryEntry"/> class.
  /// </summary>
  /// <param name="eventInfo">The event to represent.</param>
  /// <param name="uri">The uri of the new entry.</param>
  /// <param name="card">The card attached to this entry.</param>
  /// <param name="attributes">The attributes of this entry.</param>
  public EditorLibraryEntry
  (
    System.Reflection.EventInfo eventInfo,
    Uri uri,
    EditorLibraryCard? card = default,
    EditorLibraryAttribute attributes = EditorLibraryAttribute.Empty
  ) : this(EditorLibraryKind.Event, uri, eventInfo.GetEventRepr(false), card, attributes) { }

  #region ISerializable

  public sealed override void Read(IReader reader) { }

  public sealed override void Write(IWriter writer) { }

  #endregion
}

/*
 * Holds the editor's appearance, font and three error colours as nullable values, where null means
 * not set, so partial themes can be layered. The operators work field by field. The | and ^
 * operators let the right value win where set, - keeps the left values that differ from the right,
 * and & keeps the values both sides share. Equality compares all five fields one by one.
 * Read and Write store each set field under a fixed key and skip nulls, and Read also accepts the
 * appearance under a second key.
 */
using System;
using static Rhino.Runtime.Code.RhinoCode;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Editing;

/// <summary>Represents display settings.</summary>
public struct EditorTheme : IEquatable<EditorTheme>, ISerializable
{
  /// <returns>The default empty settings.</returns>
  public static EditorTheme Empty => new();

  /// <summary>Indicates if display uses dark or light theme.</summary>
  public Appearance? Appearance { get; set; }

  /// <summary>Specifies the editor font settings.</summary>
  public Font? Font { get; set; }

  /// <summary>Specifies the editor error message color.</summary>
  public Color? ErrorMessage { get; set; }

  /// <summary>Specifies the editor error marker color.</summary>
  public Color? ErrorMarker { get; set; }

  /// <summary>Specifies the editor error line color.</summary>
  public Color? ErrorLine { get; set; }

  /// <summary>Initializes a new object from a copy of <paramref name="options"/>.</summary>
  /// <param name="options">Settings to get values from.</param>
  public EditorTheme(EditorTheme options)
  {
    // Copies each of the five fields. A new field must also be added to every operator, to
    // GetHashCode and to Read and Write, or merges, equality and saved data will drop it.
    Appearance = options.Appearance;
    Font = options.Font;
    ErrorMessage = options.ErrorMessage;
    ErrorMarker = options.ErrorMarker;
    ErrorLine = options.ErrorLine;
  }

  #region static members

  /// <summary>Equality is same as <see cref="Equals(EditorTheme)"/>.</summary>
  /// <param name="l">Left options to compare.</param>
  /// <param name="r">Right options to compare.</param>
  /// <returns>True if <paramref name="r"/> equals <paramref name="l"/>. False otherwise.</returns>
  public static bool operator ==(EditorTheme l, EditorTheme r) { return l.Equals(r); }

  /// <summary>Inverse of <see cref="Equals(EditorTheme)"/>.</summary>
  /// <param name="l">Left options to compare.</param>
  /// <param name="r">Right options to compare.</param>
  /// <returns>True if <paramref name="r"/> not equals <paramref name="l"/>. False otherwise.</returns>
  public static bool operator !=(EditorTheme l, EditorTheme r) { return !l.Equals(r); }

  /// <summary>Accumulates <paramref name="r"/> into <paramref name="l"/> allowing overwrites.</summary>
  /// <param name="l">First options to add.</param>
  /// <param name="r">Second options to add.</param>
  /// <returns>Sum of this and <paramref name="r"/>.</returns>
  public static EditorTheme operator +(EditorTheme l, EditorTheme r) { return l | r; }

  /// <summary>Subtracts <paramref name="r"/> values from <paramref name="l"/>.</summary>
  /// <param name="l">First options to subtract.</param>
  /// <param name="r">Second options to subtract.</param>
  /// <returns>Difference between this and <paramref name="r"/>.</returns>
  public static EditorTheme operator -(EditorTheme l, EditorTheme r)
  {
    // A field survives only where l and r differ, and null equals null. So a dark appearance on
    // both sides gives null, dark against light gives dark, and dark against null gives dark. When
    // l is null the result is always null.
    return new EditorTheme
    {
      Appearance = l.Appearance != r.Appearance ? l.Appearance : null,
      Font = l.Font != r.Font ? l.Font : null,
      ErrorMessage = l.ErrorMessage != r.ErrorMessage ? l.ErrorMessage : null,
      ErrorMarker = l.ErrorMarker != r.ErrorMarker ? l.ErrorMarker : null,
      ErrorLine = l.ErrorLine != r.ErrorLine ? l.ErrorLine : null,
    };
  }

  /// <summary>Finds intersection between <paramref name="l"/> and <paramref name="r"/>.</summary>
  /// <param name="l">First options to intersect.</param>
  /// <param name="r">Second options to intersect.</param>
  /// <returns>Intersection of this and <paramref name="r"/>.</returns>
  public static EditorTheme operator &(EditorTheme l, EditorTheme r)
  {
    // Keeps a field only where both sides hold the same value. A mismatch, or null on either side,
    // gives null, so the result lists only the settings both themes agree on.
    return new EditorTheme
    {
      Appearance = l.Appearance == r.Appearance ? l.Appearance : null,
      Font = l.Font == r.Font ? l.Font : null,
      ErrorMessage = l.ErrorMessage == r.ErrorMessage ? l.ErrorMessage : null,
      ErrorMarker = l.ErrorMarker == r.ErrorMarker ? l.ErrorMarker : null,
      ErrorLine = l.ErrorLine == r.ErrorLine ? l.ErrorLine : null,
    };
  }

  /// <summary>Accumulates <paramref name="r"/> into <paramref name="l"/> under the assumption <paramref name="l"/> does not define <paramref name="r"/> values.</summary>
  /// <param name="l">First options to add.</param>
  /// <param name="r">Second settings to add.</param>
  /// <returns>Addition of this and <paramref name="r"/>.</returns>
  public static EditorTheme operator |(EditorTheme l, EditorTheme r)
  {
    // The right value wins wherever it is set, and the left value fills the gaps. For example, an
    // l.Font with r.Font null keeps l.Font, while any set r.Font replaces it. The + operator
    // forwards here.
    return new EditorTheme
    {
      Appearance = r.Appearance ?? l.Appearance,
      Font = r.Font ?? l.Font,
      ErrorMessage = r.ErrorMessage ?? l.ErrorMessage,
      ErrorMarker = r.ErrorMarker ?? l.ErrorMarker,
      ErrorLine = r.ErrorLine ?? l.ErrorLine,
    };
  }

  /// <summary>Assigns <paramref name="r"/> values into <paramref name="l"/> under the assumption <paramref name="r"/>. overwrites <paramref name="l"/>.</summary>
  /// <param name="l">First options to assign.</param>
  /// <param name="r">Second settings known to overwrite <paramref name="l"/></param>
  /// <returns>Assignment of this and <paramref name="r"/>.</returns>
  public static EditorTheme operator ^(EditorTheme l, EditorTheme r)
  {
    // Gives the same result as |, with r taking every field it sets and l supplying the rest.
    return new EditorTheme
    {
      Appearance = r.Appearance ?? l.Appearance,
      Font = r.Font ?? l.Font,
      ErrorMessage = r.ErrorMessage ?? l.ErrorMessage,
      ErrorMarker = r.ErrorMarker ?? l.ErrorMarker,
      ErrorLine = r.ErrorLine ?? l.ErrorLine,

    };
  }

  #endregion

  #region object overrides

  /// <summary>Equals compares each of the five fields.</summary>
  /// <param name="other">Other settings to compare.</param>
  /// <returns>True if <paramref name="other"/> equals this. False otherwise.</returns>
  public bool Equals(EditorTheme other)
  {
    return Appearance == other.Appearance && Font == other.Font && ErrorMessage == other.ErrorMessage
      && ErrorMarker == other.ErrorMarker && ErrorLine == other.ErrorLine;
  }

  /// <summary>
  /// Only a boxed EditorTheme can match; any other type, or null, gives false.
  /// </summary>
  public override bool Equals(object obj) { return obj is EditorTheme a && Equals(a); }

  /// <summary>
  /// Mixes all five fields into one integer, so themes that are equal give the same value. A field
  /// left out here would not affect the hash.
  /// </summary>
  public override int GetHashCode()
  {
    unchecked
    {
      var hash = 17;
      // Nullable<T>.GetHashCode returns 0 when no value is set, so a null field mixes as 0 here
      // rather than as the -1 used by EditorOptions. The unchecked block lets the sum wrap without
      // throwing.
      hash = hash * 23 + Appearance.GetHashCode();
      hash = hash * 23 + Font.GetHashCode();
      hash = hash * 23 + ErrorMessage.GetHashCode();
      hash = hash * 23 + ErrorMarker.GetHashCode();
      hash = hash * 23 + ErrorLine.GetHashCode();
      return hash;
    }
  }

  #endregion


  /// <summary>
  /// Read serialized data and reconstructs an instance of EditorTheme.
  /// </summary>
  /// <param name="reader">Reader from which serialized data can be read.</param>
  public void Read(IReader reader)
  {
    // Because || short-circuits, the appearance key is tried first and theme only when appearance
    // is absent. When both exist, the appearance value wins. Since Write always uses theme, data
    // saved by this struct is read through the second branch. A missing key leaves the current
    // value unchanged.
    if (reader.TryReadEnum("appearance", out Appearance appearance) || reader.TryReadEnum("theme", out appearance))
      Appearance = appearance;
    if (reader.TryRead("font", out Font font))
      Font = font;
    if (reader.TryRead("errorMessage", out Color errorMessage))
      ErrorMessage = errorMessage;
    if (reader.TryRead("errorMarker", out Color errorMarker))
      ErrorMarker = errorMarker;
    if (reader.TryRead("errorLine", out Color errorLine))
      ErrorLine = errorLine;
  }

  /// <summary>
  /// Writes serialized data from the context of this instance of EditorTheme.
  /// </summary>
  /// <param name="writer">Writer to which serialized data can be written.</param>
  public void Write(IWriter writer)
  {
    // Appearance is stored under the theme key, not appearance. Null fields produce no key at all,
    // so reading the output back leaves them unset.
    if (Appearance.HasValue)
      writer.WriteEnum("theme", Appearance.Value);
    if (Font.HasValue)
      writer.Write("font", Font.Value);
    if (ErrorMessage.HasValue)
      writer.Write("errorMessage", ErrorMessage.Value);
    if (ErrorMarker.HasValue)
      writer.Write("errorMarker", ErrorMarker.Value);
    if (ErrorLine.HasValue)
      writer.Write("errorLine", ErrorLine.Value);
  }

}

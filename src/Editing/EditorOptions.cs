/*
 * Holds a set of code editor switches and one indentation size as nullable values, where null
 * means not set, plus five nested groups for diagnostics, formatting, hover, completion and
 * signatures, so partial option sets can be layered over each other. The operators combine two
 * sets field by field and pass each nested group to the same operator of that group's own type.
 * The | and ^ operators let the right value win wherever it is set, - keeps the left values that
 * differ from the right, and & keeps the values both sides share. Equality compares one mixed hash
 * of all fields. Read and Write store only set fields, each under a fixed key.
 */
using System;
using static Rhino.Runtime.Code.RhinoCode;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Editing;

/// <summary>
///   <para>Represents editor options.</para>
/// </summary>
public struct EditorOptions : IEquatable<EditorOptions>, ISerializable
{
  /// <returns>The default empty options.</returns>
  public static EditorOptions Empty => new EditorOptions();

  /// <summary>Line numbers are displayed.</summary>
  public bool? LineNumbers { get; set; }

  /// <summary>White spaces are visualized.</summary>
  public bool? WhiteSpaces { get; set; }

  /// <summary>White space indentation is enabled.</summary>
  public bool? WhiteSpaceIndent { get; set; }

  /// <summary>Specifies the indentation size in terms of spaces.</summary>
  public int? WhiteSpaceIndentSize { get; set; }

  /// <summary>Indentation guides are displayed.</summary>
  public bool? IndentationGuides { get; set; }

  /// <summary>Mini map is displayed.</summary>
  public bool? MiniMap { get; set; }

  /// <summary>Diagnostics will be provided.</summary>
  public bool? Diagnostics { get; set; }

  /// <summary>Formatting will be provided.</summary>
  public bool? Formatting { get; set; }

  /// <summary>Hover will be provided.</summary>
  public bool? Hover { get; set; }

  /// <summary>Completion will be provided.</summary>
  public bool? Completion { get; set; }

  /// <summary>Diagnostic options.</summary>
  public DiagnoseOptions DiagnoseOptions { get; set; }

  /// <summary>Formatting options.</summary>
  public FormatOptions FormatOptions { get; set; }

  /// <summary>Hover options.</summary>
  public HoverOptions HoverOptions { get; set; }

  /// <summary>Completion options.</summary>
  public CompleteOptions CompleteOptions { get; set; }

  /// <summary>Signature options.</summary>
  public CompleteSignatureOptions CompleteSignatureOptions { get; set; }

  /// <summary>Initializes new options as a copy of <paramref name="options"/>.</summary>
  /// <param name="options">Options to get values from.</param>
  public EditorOptions(EditorOptions options)
  {
    // Copies every field one by one, including the five nested groups. A field added to the struct
    // must also be added here, to every operator, to GetHashCode and to Read and Write; otherwise
    // copies, merges, equality or saved data will silently drop it.
    LineNumbers = options.LineNumbers;
    WhiteSpaces = options.WhiteSpaces;
    WhiteSpaceIndent = options.WhiteSpaceIndent;
    WhiteSpaceIndentSize = options.WhiteSpaceIndentSize;
    IndentationGuides = options.IndentationGuides;
    MiniMap = options.MiniMap;
    Diagnostics = options.Diagnostics;
    Formatting = options.Formatting;
    Hover = options.Hover;
    Completion = options.Completion;
    DiagnoseOptions = options.DiagnoseOptions;
    FormatOptions = options.FormatOptions;
    HoverOptions = options.HoverOptions;
    CompleteOptions = options.CompleteOptions;
    CompleteSignatureOptions = options.CompleteSignatureOptions;
  }

  #region static members

  /// <summary>Equality is the same as <see cref="Equals(EditorOptions)"/>.</summary>
  /// <param name="l">Left options to compare.</param>
  /// <param name="r">Right settings to compare.</param>
  /// <returns>True if <paramref name="r"/> equals <paramref name="l"/>. False otherwise.</returns>
  public static bool operator ==(EditorOptions l, EditorOptions r) { return l.Equals(r); }

  /// <summary>Inverse of <see cref="Equals(EditorOptions)"/>.</summary>
  /// <param name="l">Left options to compare.</param>
  /// <param name="r">Right options to compare.</param>
  /// <returns>True if <paramref name="r"/> does not equal <paramref name="l"/>. False otherwise.</returns>
  public static bool operator !=(EditorOptions l, EditorOptions r) { return !l.Equals(r); }

  /// <summary>Accumulates <paramref name="r"/> into <paramref name="l"/> allowing overwrites.</summary>
  /// <param name="l">First options to add.</param>
  /// <param name="r">Second options to add.</param>
  /// <returns>Sum of this and <paramref name="r"/>.</returns>
  public static EditorOptions operator +(EditorOptions l, EditorOptions r) { return l | r; }

  /// <summary>Subtracts <paramref name="r"/> values from <paramref name="l"/>.</summary>
  /// <param name="l">First options to subtract.</param>
  /// <param name="r">Second options to subtract.</param>
  /// <returns>Difference between this and <paramref name="r"/>.</returns>
  public static EditorOptions operator -(EditorOptions l, EditorOptions r)
  {
    // A field survives only where l and r differ, and null counts as equal to null. For example,
    // l.WhiteSpaceIndentSize 4 with r 4 gives null, 4 with r 2 gives 4, and 4 with r null gives 4.
    // When l is null the result is always null, so the difference never holds a value that l
    // lacks. Nested groups use their own - operator.
    return new EditorOptions
    {
      LineNumbers = l.LineNumbers != r.LineNumbers ? l.LineNumbers : null,
      WhiteSpaces = l.WhiteSpaces != r.WhiteSpaces ? l.WhiteSpaces : null,
      WhiteSpaceIndent = l.WhiteSpaceIndent != r.WhiteSpaceIndent ? l.WhiteSpaceIndent : null,
      WhiteSpaceIndentSize = l.WhiteSpaceIndentSize != r.WhiteSpaceIndentSize ? l.WhiteSpaceIndentSize : null,
      IndentationGuides = l.IndentationGuides != r.IndentationGuides ? l.IndentationGuides : null,
      MiniMap = l.MiniMap != r.MiniMap ? l.MiniMap : null,
      Diagnostics = l.Diagnostics != r.Diagnostics ? l.Diagnostics : null,
      Formatting = l.Formatting != r.Formatting ? l.Formatting : null,
      Hover = l.Hover != r.Hover ? l.Hover : null,
      Completion = l.Completion != r.Completion ? l.Completion : null,
      DiagnoseOptions = l.DiagnoseOptions - r.DiagnoseOptions,
      FormatOptions = l.FormatOptions - r.FormatOptions,
      HoverOptions = l.HoverOptions - r.HoverOptions,
      CompleteOptions = l.CompleteOptions - r.CompleteOptions,
      CompleteSignatureOptions = l.CompleteSignatureOptions - r.CompleteSignatureOptions,
    };
  }

  /// <summary>Finds intersection between <paramref name="l"/> and <paramref name="r"/>.</summary>
  /// <param name="l">First options to intersect.</param>
  /// <param name="r">Second options to intersect.</param>
  /// <returns>Intersection of this and <paramref name="r"/>.</returns>
  public static EditorOptions operator &(EditorOptions l, EditorOptions r)
  {
    // Keeps a field only where both sides hold the same value. So true with true gives true, true
    // with false gives null, and null with anything gives null. Nested groups are intersected by
    // their own & operator.
    return new EditorOptions
    {
      LineNumbers = l.LineNumbers == r.LineNumbers ? l.LineNumbers : null,
      WhiteSpaces = l.WhiteSpaces == r.WhiteSpaces ? l.WhiteSpaces : null,
      WhiteSpaceIndent = l.WhiteSpaceIndent == r.WhiteSpaceIndent ? l.WhiteSpaceIndent : null,
      WhiteSpaceIndentSize = l.WhiteSpaceIndentSize == r.WhiteSpaceIndentSize ? l.WhiteSpaceIndentSize : null,
      IndentationGuides = l.IndentationGuides == r.IndentationGuides ? l.IndentationGuides : null,
      MiniMap = l.MiniMap == r.MiniMap ? l.MiniMap : null,
      Diagnostics = l.Diagnostics == r.Diagnostics ? l.Diagnostics : null,
      Formatting = l.Formatting == r.Formatting ? l.Formatting : null,
      Hover = l.Hover == r.Hover ? l.Hover : null,
      Completion = l.Completion == r.Completion ? l.Completion : null,
      DiagnoseOptions = l.DiagnoseOptions & r.DiagnoseOptions,
      FormatOptions = l.FormatOptions & r.FormatOptions,
      HoverOptions = l.HoverOptions & r.HoverOptions,
      CompleteOptions = l.CompleteOptions & r.CompleteOptions,
      CompleteSignatureOptions = l.CompleteSignatureOptions & r.CompleteSignatureOptions,
    };
  }

  /// <summary>Accumulates <paramref name="r"/> values into <paramref name="l"/> under the assumption <paramref name="l"/> does not define <paramref name="r"/> values.</summary>
  /// <param name="l">First options to accumulate.</param>
  /// <param name="r">Second settings to accumulate.</param>
  /// <returns>Union of this and <paramref name="r"/>.</returns>
  public static EditorOptions operator |(EditorOptions l, EditorOptions r)
  {
    // The right value wins wherever it is set, and the left value fills the gaps. For example,
    // l.LineNumbers true with r.LineNumbers null gives true, but with r false it gives false.
    // Because + forwards here, a + b and a | b always give the same result. Nested groups keep the
    // l | r order.
    return new EditorOptions
    {
      LineNumbers = r.LineNumbers ?? l.LineNumbers,
      WhiteSpaces = r.WhiteSpaces ?? l.WhiteSpaces,
      WhiteSpaceIndent = r.WhiteSpaceIndent ?? l.WhiteSpaceIndent,
      WhiteSpaceIndentSize = r.WhiteSpaceIndentSize ?? l.WhiteSpaceIndentSize,
      IndentationGuides = r.IndentationGuides ?? l.IndentationGuides,
      MiniMap = r.MiniMap ?? l.MiniMap,
      Diagnostics = r.Diagnostics ?? l.Diagnostics,
      Formatting = r.Formatting ?? l.Formatting,
      Hover = r.Hover ?? l.Hover,
      Completion = r.Completion ?? l.Completion,
      DiagnoseOptions = l.DiagnoseOptions | r.DiagnoseOptions,
      FormatOptions = l.FormatOptions | r.FormatOptions,
      HoverOptions = l.HoverOptions | r.HoverOptions,
      CompleteOptions = l.CompleteOptions | r.CompleteOptions,
      CompleteSignatureOptions = l.CompleteSignatureOptions | r.CompleteSignatureOptions,
    };
  }

  /// <summary>Accumulates <paramref name="r"/> values into <paramref name="l"/> under the assumption <paramref name="r"/> overwrites <paramref name="l"/>.</summary>
  /// <param name="l">First options to assign.</param>
  /// <param name="r">Second options known to overwrite <paramref name="l"/></param>
  /// <returns>Asymmetric difference between this and <paramref name="r"/>.</returns>
  public static EditorOptions operator ^(EditorOptions l, EditorOptions r)
  {
    // The scalar fields merge exactly as in |, with r taking precedence wherever it is non-null.
    // Only the nested groups differ, being combined by their own ^ operator.
    return new EditorOptions
    {
      LineNumbers = r.LineNumbers ?? l.LineNumbers,
      WhiteSpaces = r.WhiteSpaces ?? l.WhiteSpaces,
      WhiteSpaceIndent = r.WhiteSpaceIndent ?? l.WhiteSpaceIndent,
      WhiteSpaceIndentSize = r.WhiteSpaceIndentSize ?? l.WhiteSpaceIndentSize,
      IndentationGuides = r.IndentationGuides ?? l.IndentationGuides,
      MiniMap = r.MiniMap ?? l.MiniMap,
      Diagnostics = r.Diagnostics ?? l.Diagnostics,
      Formatting = r.Formatting ?? l.Formatting,
      Hover = r.Hover ?? l.Hover,
      Completion = r.Completion ?? l.Completion,
      DiagnoseOptions = l.DiagnoseOptions ^ r.DiagnoseOptions,
      FormatOptions = l.FormatOptions ^ r.FormatOptions,
      HoverOptions = l.HoverOptions ^ r.HoverOptions,
      CompleteOptions = l.CompleteOptions ^ r.CompleteOptions,
      CompleteSignatureOptions = l.CompleteSignatureOptions ^ r.CompleteSignatureOptions,
    };
  }

  #endregion

  #region object overrides

  /// <summary>Equals compares every field, including the nested groups.</summary>
  /// <param name="other">Ohter options to compare.</param>
  /// <returns>True if <paramref name="other"/> equals this. False otherwise.</returns>
  public bool Equals(EditorOptions other)
  {
    return LineNumbers == other.LineNumbers
        && WhiteSpaces == other.WhiteSpaces
        && WhiteSpaceIndent == other.WhiteSpaceIndent
        && WhiteSpaceIndentSize == other.WhiteSpaceIndentSize
        && IndentationGuides == other.IndentationGuides
        && MiniMap == other.MiniMap
        && Diagnostics == other.Diagnostics
        && Formatting == other.Formatting
        && Hover == other.Hover
        && Completion == other.Completion
        && DiagnoseOptions == other.DiagnoseOptions
        && FormatOptions == other.FormatOptions
        && HoverOptions == other.HoverOptions
        && CompleteOptions == other.CompleteOptions
        && CompleteSignatureOptions == other.CompleteSignatureOptions;
  }

  /// <summary>
  /// Only a boxed EditorOptions can match; any other type, or null, gives false.
  /// </summary>
  public override bool Equals(object obj) { return obj is EditorOptions a && Equals(a); }

  /// <summary>
  /// Mixes every field in declaration order into one integer. Equal option sets always give the
  /// same hash.
  /// </summary>
  public override int GetHashCode()
  {
    // The unchecked block lets the repeated multiply-and-add wrap on overflow instead of throwing,
    // even when overflow checking is enabled for the build.
    unchecked
    {
      var hash = 17;
      // A null switch contributes -1, while a bool hashes as 1 for true and 0 for false, so null,
      // false and true all mix differently. For an all-null set the first steps run 17*23-1 = 390,
      // then 390*23-1 = 8969, and so on.
      hash = hash * 23 + (LineNumbers?.GetHashCode() ?? -1);
      hash = hash * 23 + (WhiteSpaces?.GetHashCode() ?? -1);
      hash = hash * 23 + (WhiteSpaceIndent?.GetHashCode() ?? -1);
      hash = hash * 23 + (WhiteSpaceIndentSize?.GetHashCode() ?? -1);
      hash = hash * 23 + (IndentationGuides?.GetHashCode() ?? -1);
      hash = hash * 23 + (MiniMap?.GetHashCode() ?? -1);
      hash = hash * 23 + (Diagnostics?.GetHashCode() ?? -1);
      hash = hash * 23 + (Formatting?.GetHashCode() ?? -1);
      hash = hash * 23 + (Hover?.GetHashCode() ?? -1);
      hash = hash * 23 + (Completion?.GetHashCode() ?? -1);
      // Nested groups are mixed through their own GetHashCode, with no null fallback.
      hash = hash * 23 + DiagnoseOptions.GetHashCode();
      hash = hash * 23 + FormatOptions.GetHashCode();
      hash = hash * 23 + HoverOptions.GetHashCode();
      hash = hash * 23 + CompleteOptions.GetHashCode();
      hash = hash * 23 + CompleteSignatureOptions.GetHashCode();
      return hash;
    }
  }

  #endregion


  /// <summary>
  /// Read serialized data and reconstructs an instance of EditorOptions.
  /// </summary>
  /// <param name="reader">Reader from which serialized data can be read.</param>
  public void Read(IReader reader)
  {
    // Each key is applied only when the reader finds it, so a missing key leaves the current value
    // as it is. Reading into an already filled instance therefore overlays the stored values
    // instead of resetting the rest. As a struct method, Read changes the instance it is called
    // on, so calling it on a copy leaves the original unchanged. Key names must match those in
    // Write exactly, such as indentGuides for IndentationGuides and linenumbers in lower case.
    if (reader.TryReadBoolean("linenumbers", out bool linenumbers))
      LineNumbers = linenumbers;
    if (reader.TryReadBoolean("whitespaces", out bool whitespaces))
      WhiteSpaces = whitespaces;
    if (reader.TryReadBoolean("whitespaceIndent", out bool whitespaceIndent))
      WhiteSpaceIndent = whitespaceIndent;
    if (reader.TryReadInt32("whitespaceIndentSize", out int whitespaceIndentSize))
      WhiteSpaceIndentSize = whitespaceIndentSize;
    if (reader.TryReadBoolean("indentGuides", out bool indentGuides))
      IndentationGuides = indentGuides;
    if (reader.TryReadBoolean("minimap", out bool minimap))
      MiniMap = minimap;
    if (reader.TryReadBoolean("diagnostics", out bool diagnostics))
      this.Diagnostics = diagnostics;
    if (reader.TryReadBoolean("formatting", out bool formatting))
      Formatting = formatting;
    if (reader.TryReadBoolean("hover", out bool hover))
      Hover = hover;
    if (reader.TryReadBoolean("completion", out bool completion))
      Completion = completion;
    // A nested group that is found replaces the current group whole, rather than merging into it.
    if (reader.TryRead("diagnoseOptions", out DiagnoseOptions diagnoseOptions))
      DiagnoseOptions = diagnoseOptions;
    if (reader.TryRead("formatOptions", out FormatOptions formatOptions))
      FormatOptions = formatOptions;
    if (reader.TryRead("hoverOptions", out HoverOptions hoverOptions))
      HoverOptions = hoverOptions;
    if (reader.TryRead("completeOptions", out CompleteOptions completeOptions))
      CompleteOptions = completeOptions;
    if (reader.TryRead("completeSignatureOptions", out CompleteSignatureOptions completeSignatureOptions))
      CompleteSignatureOptions = completeSignatureOptions;
  }
  /// <summary>
  /// Writes serialized data from the context of this instance of EditorOptions.
  /// </summary>
  /// <param name="writer">Writer to which serialized data can be written.</param>
  public void Write(IWriter writer)
  {
    // Only fields with a value are written, so a null field is stored by leaving its key out. Read
    // then leaves that field untouched, keeping not set distinct from false or zero.
    if (LineNumbers.HasValue)
      writer.WriteBoolean("linenumbers", LineNumbers.Value);
    if (WhiteSpaces.HasValue)
      writer.WriteBoolean("whitespaces", WhiteSpaces.Value);
    if (WhiteSpaceIndent.HasValue)
      writer.WriteBoolean("whitespaceIndent", WhiteSpaceIndent.Value);
    if (WhiteSpaceIndentSize.HasValue)
      writer.WriteInt32("whitespaceIndentSize", WhiteSpaceIndentSize.Value);
    if (IndentationGuides.HasValue)
      writer.WriteBoolean("indentGuides", IndentationGuides.Value);
    if (MiniMap.HasValue)
      writer.WriteBoolean("minimap", MiniMap.Value);
    if (this.Diagnostics.HasValue)
      writer.WriteBoolean("diagnostics", this.Diagnostics.Value);
    if (Formatting.HasValue)
      writer.WriteBoolean("formatting", Formatting.Value);
    if (Hover.HasValue)
      writer.WriteBoolean("hover", Hover.Value);
    if (Completion.HasValue)
      writer.WriteBoolean("completion", Completion.Value);

    // A nested group is written only when its type's != operator finds it different from that
    // type's Empty. A default group therefore produces no key, and on reading, the current group
    // is kept.
    if (DiagnoseOptions != DiagnoseOptions.Empty)
      writer.Write("diagnoseOptions", DiagnoseOptions);
    if (FormatOptions != FormatOptions.Empty)
      writer.Write("formatOptions", FormatOptions);
    if (HoverOptions != HoverOptions.Empty)
      writer.Write("hoverOptions", HoverOptions);
    if (CompleteOptions != CompleteOptions.Empty)
      writer.Write("completeOptions", CompleteOptions);
    if (CompleteSignatureOptions != CompleteSignatureOptions.Empty)
      writer.Write("completeSignatureOptions", CompleteSignatureOptions);
  }

}

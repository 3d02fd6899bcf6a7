/*
 * Holds a vector image as its raw SVG text, where empty text means there is no image. Equality
 * ignores case under the invariant culture. Serialization stores the text as one unnamed string,
 * converted with the StorageCharData base64 helpers, and writes nothing when the text is empty.
 */
using System;

using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Display
{
  /// <summary>
  ///  A vector image.
  /// </summary>
  public class Svg : Image, IEquatable<Svg>
  {
    /// <summary>
    /// Gets the empty image.
    /// </summary>
    public static Svg Empty { get; } = new Svg();
    
    /// <summary>
    /// Gets the raw svg string of this object.
    /// </summary>
    public string SvgData { get; private set; } = string.Empty;

    /// <inheritdoc />
    public override bool HasImage => SvgData != string.Empty;

    /// <summary>
    /// Required for deserializing reconstruction.
    /// </summary>
    [DataConstructor]
    private Svg() { }

    public Svg(string svg)
    {
      // Null is stored as empty text, so SvgData is never null and HasImage is then false.
      SvgData = svg ?? string.Empty;
    }

    #region equatable

    public static bool operator ==(Svg left, Svg right)
    {
      if (left is null) { return right is null; }
      return left.Equals(right);
    }

    public static bool operator !=(Svg left, Svg right) => !(left == right);

    public bool Equals(Svg other)
    {
      if (other is null) { return false; }
      // Case is ignored under the invariant culture, so two documents that differ only in letter
      // case count as equal.
      return SvgData.Equals(other.SvgData, StringComparison.InvariantCultureIgnoreCase);
    }

    public override bool Equals(object obj) => Equals(obj as Svg);

    public override int GetHashCode() => StringComparer.InvariantCultureIgnoreCase.GetHashCode(SvgData);

    #endregion

    #region serialization

    public override void Read(IReader reader)
    {
      // An absent value leaves SvgData unchanged. Otherwise the text is decoded with
      // StringFromBase64Chars, the counterpart of the ToBase64 call in Write.
      if (reader.TryReadString(out var str))
      {
        SvgData = StorageCharData.StringFromBase64Chars(str);
      }
    }

    public override void Write(IWriter writer)
    {
      if (!string.IsNullOrEmpty(SvgData))
      {
        writer.WriteString(StorageCharData.ToBase64(SvgData));
      }
    }

    #endregion
  }
}

/*
 * Holds a raster image as raw bytes plus a width and a height. A signature is computed from the
 * bytes whenever they are set by the main constructor or by Read. Equality compares signatures
 * only, so width and height play no part. Empty has no bytes, so its HasImage is false.
 * Serialization stores the bytes as a base64 string alongside the two sizes.
 */
using System;

using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Display
{
  /// <summary>
  /// Represents a raster image.
  /// </summary>
  public class Bitmap : Image, IEquatable<Bitmap>, ISerializable
  {
    #region overrides

    /// <summary>
    /// Gets the empty image.
    /// </summary>
    public static Bitmap Empty { get; } = new Bitmap();

    /// <summary>
    /// Gets the bytes of this bitmap.
    /// </summary>
    public byte[] Bytes { get; private set; } = Array.Empty<byte>();

    /// <summary>
    /// Gets the width of the bitmap.
    /// </summary>
    public int Width { get; private set; }

    /// <summary>
    /// Gets the height of the bitmap.
    /// </summary>
    public int Height { get; private set; }

    /// <summary>
    /// Gets the signature of this bitmap.
    /// </summary>
    public string Signature { get; private set; } = string.Empty;

    public override bool HasImage => Bytes.Length > 0;

    #endregion

    /// <summary>
    /// Required for deserializing reconstruction.
    /// </summary>
    [DataConstructor]
    protected Bitmap() { }

    public Bitmap(byte[] bytes, int width, int height)
    {
      // Null bytes and a zero width or height throw. The array is stored as given rather than
      // copied.
      if (bytes == null) { throw new ArgumentNullException(nameof(bytes)); }
      if (width == 0) { throw new ArgumentException($"{nameof(width)} can not be zero"); }
      if (height == 0) { throw new ArgumentException($"{nameof(height)} can not be zero"); }

      Bytes = bytes;
      Width = width;
      Height = height;
      // Computed once here from the stored array.
      Signature = StorageData.ComputeSignature(Bytes);
    }

    /// <summary>
    /// Creates a bitmap that uses the same value for width and height.
    /// </summary>
    public Bitmap(byte[] bytes, int size)
      : this(bytes, size, size) { }

    public Bitmap(Bitmap bitmap)
    {
      // Shares the source's byte array and reuses its signature instead of computing it again.
      Bytes = bitmap.Bytes;
      Width = bitmap.Width;
      Height = bitmap.Height;
      Signature = bitmap.Signature;
    }

    #region equatable

    public static bool operator ==(Bitmap left, Bitmap right)
    {
      if (left is null) { return right is null; }
      return left.Equals(right);
    }

    public static bool operator !=(Bitmap left, Bitmap right) => !(left == right);

    public bool Equals(Bitmap other)
    {
      if (other is null) { return false; }
      // Two bitmaps with equal signatures are equal even when their Width and Height differ.
      return Signature.Equals(other.Signature);
    }

    public override bool Equals(object obj) => Equals(obj as Bitmap);

    /// <summary>
    /// Uses only the byte count as the hash code.
    /// </summary>
    public override int GetHashCode() => Bytes.Length.GetHashCode();

    #endregion

    #region serialization

    public override void Read(IReader reader)
    {
      // Without a "bytes" entry nothing changes, width and height included. With one, the
      // signature is recomputed from the decoded bytes, and missing sizes keep their current
      // values.
      if (reader.TryReadString("bytes", out var b64))
      {
        Bytes = Convert.FromBase64String(b64);
        if (reader.TryReadInt32("width", out var width))
        {
          Width = width;
        }

        if (reader.TryReadInt32("height", out var height))
        {
          Height = height;
        }
        
        Signature = StorageData.ComputeSignature(Bytes);
      }
    }

    public override void Write(IWriter writer)
    {
      // All three entries are always written, so an empty bitmap writes an empty base64 string.
      writer.WriteString("bytes", Convert.ToBase64String(Bytes));
      writer.WriteInt32("width", Width);
      writer.WriteInt32("height", Height);
    }

    #endregion
  }
}

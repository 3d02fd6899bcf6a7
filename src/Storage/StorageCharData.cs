/*
 * Text form of stored data. It keeps the characters and the encoding, and through the base it also
 * keeps the encoded bytes and their signature. From text, the bytes are produced with the given
 * encoding, or UTF-8 by default. From bytes with no encoding given, the encoding is detected from
 * their content and the text is decoded with it. Static helpers convert between text, bytes and
 * base64 with the same defaults.
 */
using System.Linq;
using System.Text;

using Rhino.Runtime.Code.Text;

namespace Rhino.Runtime.Code.Storage
{
  public class StorageCharData: StorageData
  {
    static public Encoding DefaultEncoding { get; } = Encoding.UTF8;

    public string Characters { get; }

    public Encoding Encoding { get; }

    /// <summary>
    /// The bytes are computed for the base before the body runs, so the same fallback to
    /// DefaultEncoding is repeated for the Encoding property.
    /// </summary>
    public StorageCharData(string chars, Encoding encoding = null)
      : base(GetBytes(chars, encoding ?? DefaultEncoding))
    {
      this.Encoding = encoding ?? DefaultEncoding;
      this.Characters = chars;
    }

    public StorageCharData(StorageCharData charData)
      : base(charData)
    {
      this.Encoding = charData.Encoding ?? DefaultEncoding;
      this.Characters = charData.Characters;
    }

    /// <summary>
    /// With no encoding given, the encoding is detected from the bytes, with DefaultEncoding
    /// supplied as the fallback.
    /// </summary>
    public StorageCharData(byte[] bytes, Encoding encoding = null)
      : base(bytes)
    {
      this.Encoding = encoding ?? TextExtensions.GetEncoding(bytes, DefaultEncoding);
      this.Characters = GetCharacters(Bytes, Encoding);
    }

    public StorageCharData(StorageData data, Encoding encoding = null)
      : this(data.Bytes, encoding)
    {
    }

    /// <summary>
    /// The line count comes from splitting with line endings kept. The column count is the longest
    /// line after its trailing newline is trimmed, so lines of 3 and 5 characters give 2 lines by 5
    /// columns.
    /// </summary>
    public TextSize MeasureSize()
    {
      var lines = Characters.ToLines(true);
      return new TextSize(
        height: lines.Length,
        width: lines.Select((l) => l.TrimEndNewLine().Length).Max()
      );
    }

    public StorageCharData WithoutBOM() => new StorageCharData(this.Characters, Encoding.UTF8);

    static public string ToBase64(string data) => System.Convert.ToBase64String(GetBytes(data, DefaultEncoding));

    static public string ToBase64(StorageCharData data) => System.Convert.ToBase64String(data.Bytes);

    static public string StringFromBase64Chars(string base64Chars, Encoding encoding = null) =>
      (encoding ?? DefaultEncoding).GetString(System.Convert.FromBase64String(base64Chars));

    static public StorageCharData FromBase64Chars(string base64Chars, Encoding encoding = null) =>
      new StorageCharData(System.Convert.FromBase64String(base64Chars), encoding);

    static public byte[] GetBytes(string chars, Encoding encoding = null) =>
      (encoding ?? DefaultEncoding).GetBytes(chars);

    static public string GetCharacters(byte[] bytes, Encoding encoding = null)
    {
      // Order of choice: the given encoding, then one detected from the bytes, then UTF-8.
      encoding = encoding ?? GetEncoding(bytes) ?? DefaultEncoding;
      return encoding.GetString(bytes);
    }

    static public string GetCharacters(StorageData data, Encoding encoding = null) => GetCharacters(data.Bytes, encoding);

    static public Encoding GetEncoding(byte[] bytes) => bytes.GetEncoding(DefaultEncoding);

    static public Encoding GetEncoding(StorageData data) => GetEncoding(data.Bytes);

    /// <summary>
    /// Always encodes as UTF-8, so the result matches the Signature of data built from the same
    /// text with the default encoding.
    /// </summary>
    static public string ComputeSignature(string chars) =>
      StorageData.ComputeSignature(GetBytes(chars, Encoding.UTF8));
  }

  public static class StorageCharDataExtensions
  {
    public static string ComputeSignature(this string chars) => StorageCharData.ComputeSignature(chars);

    public static string GetCharacters(this StorageData data) => StorageCharData.GetCharacters(data);
  }
}

/*
 * Immutable wrapper around a byte array, with a content signature computed once in the
 * constructor. Equality and hashing use only that signature, so two instances with the same bytes
 * are equal whether or not they are the same object. Base64 helpers convert to and from text, and
 * IsBase64Encoded checks whether raw bytes already look like base64 text.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Rhino.Runtime.Code.Storage
{
  public class StorageData: IEquatable<StorageData>
  {
    /// <summary>
    /// One shared MD5 instance. Every use is locked, because a hash algorithm instance keeps
    /// internal state between calls.
    /// </summary>
    static readonly HashAlgorithm s_hasher = MD5.Create();

    /// <summary>
    /// An empty byte array gives an empty signature.
    /// </summary>
    static public StorageData Empty { get; } = new StorageData(Array.Empty<byte>());

    public byte[] Bytes { get; }

    public string Signature { get; }

    public StorageData(byte[] bytes)
    {
      if (bytes == null)
        throw new ArgumentNullException("bytes");

      this.Bytes = bytes;
      this.Signature = ComputeSignature(this.Bytes);
    }

    /// <summary>
    /// Shares the source's array reference and signature instead of recomputing the signature.
    /// </summary>
    public StorageData(StorageData data)
    {
      if (data is null)
        throw new ArgumentNullException("data");

      Bytes = data.Bytes;
      Signature = data.Signature;
    }

    public string ToBase64() => ToBase64(this);
 
    /// <summary>
    /// Empty input skips hashing and returns an empty string. Other input yields the 16-byte MD5
    /// digest decoded as UTF-8 text.
    /// </summary>
    static public string ComputeSignature(byte[] bytes)
    {
      lock (s_hasher)
      {
        return bytes.Length == 0 ?  string.Empty :
          Encoding.UTF8.GetString(s_hasher.ComputeHash(bytes));
      }
    }

    static public string ToBase64(byte[] bytes) =>
      Convert.ToBase64String(bytes);

    static public string ToBase64(StorageData data) =>
      ToBase64(data.Bytes);

    static public byte[] BytesFromBase64(string base64Text) =>
      Convert.FromBase64String(base64Text);

    static public StorageData FromBase64(string base64Text) =>
      new StorageData(BytesFromBase64(base64Text));

    /// <summary>
    /// Decodes the bytes as ASCII, then rejects empty text, lengths not a multiple of four, and any
    /// whitespace. A full decode is then attempted to confirm. For example, six bytes fail the
    /// length check, since 6 % 4 is 2.
    /// </summary>
    static public bool IsBase64Encoded(byte[] byteArray)
    {
      // Convert the byte array to a string
      string base64String = Encoding.ASCII.GetString(byteArray);

      // Base64 strings cannot have spaces and should be of length multiple of 4
      if (string.IsNullOrEmpty(base64String) ||
        base64String.Length % 4 != 0
        || base64String.Contains(" ")
        || base64String.Contains("\t")
        || base64String.Contains("\r")
        || base64String.Contains("\n"))
      {
        return false;
      }

      try
      {
        // Try to convert the string back to a byte array using a CLR base64 decoder.
        Convert.FromBase64String(base64String);
        return true;
      }
      catch (FormatException)
      {
        return false;
      }
    }

    static public bool IsBase64Encoded(StorageData data) =>
      IsBase64Encoded(data.Bytes);

    public static bool operator !=(StorageData left, StorageData right)
    {
      return !(left == right);
    }

    public static bool operator ==(StorageData left, StorageData right)
    {
      if (left is null)
        return right is null;
      return left.Equals(right);
    }

    /// <summary>
    /// A null other is never equal; otherwise only the signatures are compared.
    /// </summary>
    public bool Equals(StorageData other)
    {
      if (other is null)
        return false;

      return this.Signature == other.Signature;
    }

    public override bool Equals(object obj)
    {
      return this.Equals(obj as StorageData);
    }

    public override int GetHashCode()
    {
      return this.Signature.GetHashCode();
    }
  }
}

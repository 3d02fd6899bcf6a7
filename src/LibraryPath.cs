/*
 * A library path is a uri plus a language spec, marking a node in a library tree. Equality,
 * hashing and ordering use only the uri. Root status comes from comparing the uri with
 * StorageExtensions.EmptyUri. Serialization leaves out fields that still hold their defaults, and
 * Read relies on those same defaults when a field is absent.
 */
using System;

using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;


namespace Rhino.Runtime.Code
{
  public class LibraryPath : ILibraryPath, IComparable<LibraryPath>, IComparable
  {
    public LanguageSpec LanguageSpec { get; private set; } = LanguageSpec.Any;
    /// <summary>
    /// These defaults describe the root path. Read depends on them when "root" or "language" is
    /// missing.
    /// </summary>
    public Uri Uri { get; private set; } = StorageExtensions.EmptyUri;
    public bool IsRoot { get; private set; } = true;

    [DataConstructor]
    protected LibraryPath() { }
    public LibraryPath(Uri uri) : this(LanguageSpec.Any, uri) { }
    public LibraryPath(LanguageSpec languageSpec, Uri uri)
    {
      if (languageSpec == null)
        throw new ArgumentNullException("languageSpec");

      if (uri == null)
        throw new ArgumentNullException("uri");

      LanguageSpec = languageSpec;
      Uri = uri;
      IsRoot = uri.Equals(StorageExtensions.EmptyUri);
    }

    public bool IsBaseOf(ILibraryPath path)
    {
      // The root path counts as the base of every path. Any other path compares its own uri with
      // the other path's base uri.
      if (IsRoot)
        return true;
      else
        return path.Uri.GetBaseUri().Equals(Uri);
    }
    public bool IsParentOf(ILibraryPath path)
    {
      return path.Uri.GetParentUri().Equals(Uri);
    }
      
    public static bool operator !=(LibraryPath left, LibraryPath right)
    {
      return !(left == right);
    }
    public static bool operator ==(LibraryPath left, LibraryPath right)
    {
      // The casts to object make the null checks use reference comparison. Without them, "left ==
      // null" would call this operator again and recurse.
      return
        (object)left == null ?
        (object)right == null :
        left.Equals(right);
    }
    public static bool operator >(LibraryPath left, LibraryPath right)
    {
      // A null right side sorts below any non-null left, so left > null is true unless left is
      // also null.
      return
        (object)right == null ?
        (left != null) :
        (object)left != null && left.CompareTo(right) > 0;
    }
    public static bool operator <(LibraryPath left, LibraryPath right)
    {
      return
        (object)left == null ?
        (right != null) :
        (object)right != null && left.CompareTo(right) < 0;
    }
    public static bool operator >=(LibraryPath left, LibraryPath right)
    {
      return
        (object)right == null ?
        true :
        (object)left != null && left.CompareTo(right) >= 0;
    }
    public static bool operator <=(LibraryPath left, LibraryPath right)
    {
      return (object)left == null ?
        true :
        (object)right != null && left.CompareTo(right) <= 0;
    }

    public int CompareTo(LibraryPath other)
    {
      return Uri.CompareTo(other.Uri);
    }
    public int CompareTo(object obj)
    {
      return CompareTo(obj as LibraryPath);
    }
    /// <summary>
    /// LanguageSpec and IsRoot are ignored, so two paths with the same uri but different languages
    /// are equal and hash alike.
    /// </summary>
    public bool Equals(ILibraryPath other)
    {
      if (other == null)
        return false;
      else
        return this.Uri == other.Uri;
    }
    public override bool Equals(object obj)
    {
      return this.Equals(obj as ILibraryPath);
    }

    public override int GetHashCode()
    {
      return Uri.GetHashCode();
    }

    public override string ToString()
    {
      return Uri.ToString();
    }

    public virtual void Read(IReader reader)
    {
      Uri = reader.ReadUri("uri");

      bool root;
      // Only a written "root" value overrides the default of true. Write stores the flag only when
      // it is false.
      if (reader.TryReadBoolean("root", out root))
        IsRoot = root;

      LanguageSpec languageSpec;
      if (reader.TryRead<LanguageSpec>("language", out languageSpec))
        LanguageSpec = languageSpec;
    }
    public virtual void Write(IWriter writer)
    {
      writer.WriteUri("uri", Uri);

      if (!IsRoot)
        writer.WriteBoolean("root", IsRoot);

      if (LanguageSpec != LanguageSpec.Any)
        writer.Write("language", LanguageSpec);
    }
  }
}

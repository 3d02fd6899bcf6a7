/*
 * A shelf is one level of a library tree: a path, the child paths under it, and the code items
 * found there. The generic class implements ILibraryShelf by exposing its typed members, and
 * serializes the three parts under fixed keys. The one-parameter subclass fixes the path type to
 * LibraryPath.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Rhino.Runtime.Code.Serialization;


namespace Rhino.Runtime.Code
{
  public class LibraryShelf<TCode> : LibraryShelf<LibraryPath, TCode>
    where TCode : class, ICode
  {
    public LibraryShelf(LibraryPath path, IEnumerable<LibraryPath> paths, IEnumerable<TCode> codes) :
      base(path, paths, codes) { }
  }

  public class LibraryShelf<TPath, TCode> : ILibraryShelf, IEnumerable<TCode>
    where TPath : class, ILibraryPath
    where TCode : class, ICode
  {
    /// <summary>
    /// Returns the typed Path through the interface, so interface callers and typed callers see the
    /// same object.
    /// </summary>
    ILibraryPath ILibraryShelf.Path
    {
      get
      {
        return (ILibraryPath)Path;
      }
    }

    public TPath Path { get; private set; }

    IEnumerable<ILibraryPath> ILibraryShelf.GetPaths()
    {
      return Paths;
    }
    public IEnumerable<TPath> Paths { get; private set; }

    IEnumerable<ICode> ILibraryShelf.GetCodes()
    {
      // The cast works because TCode is constrained to a class implementing ICode, and
      // IEnumerable<T> is covariant.
      return (IEnumerable<ICode>)Codes;
    }
    public IEnumerable<TCode> Codes { get; private set; }

    [DataConstructor]
    protected LibraryShelf() { }
    public LibraryShelf(TPath path, IEnumerable<TPath> paths, IEnumerable<TCode> codes)
    {
      if (path == null)
        throw new ArgumentNullException("path");

      if (paths == null)
        throw new ArgumentNullException("paths");

      if (codes == null)
        throw new ArgumentNullException("codes");

      // The sequences are stored as given and not copied. A lazy sequence is evaluated again each
      // time Paths or Codes is enumerated.
      Path = path;
      Paths = paths;
      Codes = codes;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    public IEnumerator<TCode> GetEnumerator()
    {
      return Codes.GetEnumerator();
    }

    /// <summary>
    /// Shelves are equal when their paths are equal. For LibraryPath, that means the same uri,
    /// whatever the child paths or codes.
    /// </summary>
    public bool Equals(ILibraryShelf other)
    {
      if (other == null)
        return false;
      else
        return this.Path.Equals(other.Path);
    }
    public override bool Equals(object obj)
    {
      return this.Equals(obj as ILibraryShelf);
    }

    public override int GetHashCode()
    {
      return Path.GetHashCode();
    }

    public virtual void Read(IReader reader)
    {
      // Each value is read under the key that Write uses, so both methods must keep "path",
      // "paths" and "codes" in step.
      Path = reader.Read<TPath>("path");
      Paths = reader.ReadArray<TPath>("paths");
      Codes = reader.ReadArray<TCode>("codes");
    }

    public virtual void Write(IWriter writer)
    {
      writer.Write<TPath>("path", Path);
      writer.WriteArray<TPath>("paths", Paths);
      writer.WriteArray<TCode>("codes", Codes);
    }
  }
}

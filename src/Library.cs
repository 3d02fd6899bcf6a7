/*
 * A library specialized to the default shelf, filter and path types, so subclasses choose only the
 * code type. Its two factory overrides build every path as a plain LibraryPath with
 * LanguageSpec.Any. They build every shelf as a LibraryShelf over LibraryPath.
 */
using System;
using System.Collections.Generic;

using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;


namespace Rhino.Runtime.Code
{
  public abstract class Library<TCode> : Library<LibraryShelf<LibraryPath, TCode>, LibraryFilter, LibraryPath, TCode>
    where TCode : class, ICode
  {
    [DataConstructor]
    protected Library() { }
    protected Library(Uri baseUri) : base(baseUri) { }
    protected Library(Uri baseUri, LanguageSpec languageSpec) : base(baseUri, languageSpec) { }
    protected Library(Uri baseUri, IEnumerable<TCode> collection) : base(baseUri, collection) { }
    protected Library(Uri baseUri, LanguageSpec languageSpec, IEnumerable<TCode> collection) : base(baseUri, languageSpec, collection) { }

    protected override LibraryPath CreatePath(Uri uri)
    {
      return new LibraryPath(uri);
    }

    protected override LibraryShelf<LibraryPath, TCode> CreateShelf(LibraryPath path, IEnumerable<LibraryPath> paths, IEnumerable<TCode> codes)
    {
      // The LibraryShelf<TCode> instance can be returned as LibraryShelf<LibraryPath, TCode>
      // because it derives from that type.
      return new LibraryShelf<TCode>(path, paths, codes);
    }
  }
}

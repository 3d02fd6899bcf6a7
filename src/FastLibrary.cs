/*
 * Libraries whose tree is opened and closed one path at a time. The four-parameter class takes
 * calls made through the untyped IFastLibrary interface. It checks the runtime types of the
 * arguments and hands them to typed abstract methods that subclasses must supply. The
 * one-parameter class fixes the shelf, filter and path types to the library defaults. It also
 * supplies the factory overrides that build LibraryPath and LibraryShelf instances.
 */
using System;
using System.Collections.Generic;

using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Serialization;


namespace Rhino.Runtime.Code
{
  public abstract class FastLibrary<TCode> : FastLibrary<LibraryShelf<TCode>, LibraryFilter, LibraryPath, TCode>
    where TCode : class, ICode
  {
    [DataConstructor]
    protected FastLibrary() { }
    protected FastLibrary(Uri baseUri) : base(baseUri) { }
    protected FastLibrary(Uri baseUri, LanguageSpec languageSpec) : base(baseUri, languageSpec) { }
    protected FastLibrary(Uri baseUri, IEnumerable<TCode> collection) : base(baseUri, collection) { }
    protected FastLibrary(Uri baseUri, LanguageSpec languageSpec, IEnumerable<TCode> collection) : base(baseUri, languageSpec, collection) { }

    /// <summary>
    /// Builds a plain LibraryPath with LanguageSpec.Any, so the path is root only when the uri
    /// equals StorageExtensions.EmptyUri.
    /// </summary>
    protected override LibraryPath CreatePath(Uri uri)
    {
      return new LibraryPath(uri);
    }

    protected override LibraryShelf<TCode> CreateShelf(LibraryPath path, IEnumerable<LibraryPath> paths, IEnumerable<TCode> codes)
    {
      return new LibraryShelf<TCode>(path, paths, codes);
    }
  }

  public abstract class FastLibrary<TShelf, TFilter, TPath, TCode> : Library<TShelf, TFilter, TPath, TCode>, IFastLibrary
    where TShelf : LibraryShelf<TPath, TCode>
    where TFilter : ILibraryFilter
    where TPath : class, ILibraryPath
    where TCode : class, ICode
  {
    /// <summary>
    /// A null path fails the "is" test, so it raises ArgumentTypeException rather than
    /// ArgumentNullException.
    /// </summary>
    bool IFastLibrary.IsExpanded(ILibraryPath path)
    {
      if (path is TPath)
        return IsExpanded((TPath)path);
      else
        throw new ArgumentTypeException("path", typeof(TPath));
    }

    void IFastLibrary.Expand(ILibraryPath path)
    {
      if (path is TPath)
        Expand((TPath)path);
      else
        throw new ArgumentTypeException("path", typeof(TPath));
    }
    /// <summary>
    /// The path is checked first, so when both arguments have the wrong type the exception names
    /// "path", not "filter".
    /// </summary>
    void IFastLibrary.Expand(ILibraryPath path, ILibraryFilter filter)
    {
      if (path is TPath)
        if (filter is TFilter)
          Expand((TPath)path, (TFilter)filter);
        else
          throw new ArgumentTypeException("filter", typeof(TFilter));
      else
        throw new ArgumentTypeException("path", typeof(TPath));
    }

    void IFastLibrary.Reduce(ILibraryPath path)
    {
      if (path is TPath)
        Reduce((TPath)path);
      else
        throw new ArgumentTypeException("path", typeof(TPath));
    }

    /// <summary>
    /// Subclasses give the actual expand and reduce behaviour. The interface members above only
    /// dispatch to these four after the type checks pass.
    /// </summary>
    public abstract bool IsExpanded(TPath path);
    public abstract void Expand(TPath path);
    public abstract void Expand(TPath path, TFilter filter);
    public abstract void Reduce(TPath path);

    [DataConstructor]
    protected FastLibrary() { }
    protected FastLibrary(Uri baseUri) : base(baseUri) { }
    protected FastLibrary(Uri baseUri, LanguageSpec languageSpec) : base(baseUri, languageSpec) { }
    protected FastLibrary(Uri baseUri, IEnumerable<TCode> collection) : base(baseUri, collection) { }
    protected FastLibrary(Uri baseUri, LanguageSpec languageSpec, IEnumerable<TCode> collection) : base(baseUri, languageSpec, collection) { }
  }
}

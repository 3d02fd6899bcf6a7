/*
 * Base for libraries rooted in a local directory: it rejects base URIs that are not file URIs and
 * holds the EnumerateHidden switch, whose change calls OnLibraryChanged.
 */
using System;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage.Local;
using Rhino.Runtime.Code.Text;
using System.Linq;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Storage.Local
{
  /// <summary>
  /// Implements a code character file library
  /// </summary>
  public abstract class StorageSiteLibrary<TShelf, TFilter, TPath, TCode> : Library<TShelf, TFilter, TPath, TCode>, IStorageSiteLibrary 
    where TShelf : LibraryShelf<TPath, TCode>
    where TFilter : ILibraryFilter
    where TPath : class, ILibraryPath
    where TCode : Template
  {
    protected bool m_enumerateHidden;
    protected abstract TCode CreateEntry(Uri path);

    public bool EnumerateHidden
    {
      get => m_enumerateHidden;
      set
      {
        // An unchanged value returns early, so no change is signalled.
        if (value == m_enumerateHidden) return;
        m_enumerateHidden = value;
        OnLibraryChanged();
      }
    }

    /// <summary>
    /// DataSerializerAttribute.CreateInstance invokes a constructor marked DataConstructor with no
    /// arguments when reading, so this one skips the file-URI check.
    /// </summary>
    [DataConstructor]
    protected StorageSiteLibrary() { }

    protected StorageSiteLibrary(Uri baseUri) : this(baseUri, LanguageSpec.Any)
    {
      // The chained constructor has already run the same check.
      if (!baseUri.IsFile)
        throw new System.ArgumentException("baseUri must be a local directory uri");
    }
    protected StorageSiteLibrary(Uri baseUri, LanguageSpec langSpec) : base(baseUri, langSpec)
    {
      if (!baseUri.IsFile)
        throw new System.ArgumentException("baseUri must be a local directory uri");
    }
  }
}

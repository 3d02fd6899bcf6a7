/*
 * Adapts an underlying stored library (m_library) to one language: every code it returns is
 * wrapped in a LibraryEntry tagged with this library's LanguageSpec, and traversal shelves are
 * rebuilt the same way. Package dependencies are found by running the package specifier over every
 * code; the result is cached until OnLibraryChanged clears it. Serialization stores only the base
 * URI and the language spec. TryReadLibrary reads them back and either has the latest matching
 * language create the library (absolute URI) or builds a LanguageLibraryProxy (relative URI),
 * which must be made absolute before it can do library work.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Text;

namespace Rhino.Runtime.Code.Languages
{
  /// <summary>
  /// Represents a library in Rhino.
  /// </summary>
  public abstract class LanguageLibrary : StoredLibrary<LibraryShelf<ILibraryPath, LibraryEntry>, ILibraryPath, LibraryEntry>, ILanguageStoredLibrary
  {
    /// <summary>
    /// Starts as a text-based specifier, and the PackageSpecifier setter falls back to the same
    /// default when given null, so Specify can always be called.
    /// </summary>
    protected ICodeSpecifier<PackageSpecifierResult> m_packageSpecifier = new PackageSpecifierByText();
    /// <summary>
    /// Null means not yet computed; QueryPackageSpecs fills it and OnLibraryChanged resets it.
    /// </summary>
    protected PackageSpecEntrySet m_packageSpecCache;

    protected LanguageLibrary(LanguageSpec languageSpec, LanguageSpec filterlanguageSpec, Uri baseUri)
      : base(baseUri, filterlanguageSpec)
    {
      // Only LanguageSpec.Any itself is rejected here; any other spec is accepted.
      if (languageSpec == LanguageSpec.Any)
        throw new LibraryException("Language spec of a LanguageLibrary must at least specify language family");

      Name = baseUri.GetEndpointTitle().ToItemPath();
      LanguageSpec = languageSpec;
    }

    /// <summary>
    /// The package specifier for the library.
    /// </summary>
    protected ICodeSpecifier<PackageSpecifierResult> PackageSpecifier
    {
      get => m_packageSpecifier;
      set => m_packageSpecifier = value ?? new PackageSpecifierByText();
    }

    /// <summary>
    /// Gets library relative to another.
    /// </summary>
    /// <param name="baseUri"></param>
    /// <returns></returns>
    public ILanguageStoredLibrary ToRelativeLibrary(Uri baseUri)
    {
      // Validate the specified base uri
      if (!Base.IsAbsoluteUri)
        throw new LanguageException("Library must have an absolute base uri");

      // Check if our base is actually under the specified base
      if (!baseUri.IsBaseOf(Base))
        return this;

      // Only a library located under baseUri becomes a proxy holding the relative URI; any other
      // library is returned unchanged and stays absolute.
      return new LanguageLibraryProxy(baseUri.GetRelativeUri(Base), LanguageSpec);
    }

    /// <summary>
    /// Gets a library that is absolute to the uri.
    /// </summary>
    /// <param name="baseUri"></param>
    /// <returns></returns>
    public ILanguageStoredLibrary ToAbsoluteLibrary(Uri baseUri) => this;

    #region ILibrary

    public override IEnumerable<ILibraryPath> GetPaths() => m_library.GetPaths();
    /// <summary>
    /// Each call wraps the underlying codes again, so new entry objects are created every time.
    /// </summary>
    public override IEnumerable<LibraryEntry> GetCodes() => m_library.GetCodes().Select(c => new LibraryEntry(c, LanguageSpec));
    public override IEnumerable<LibraryEntry> GetCodes(ILibraryPath path) => m_library.GetCodes(path).Select(c => new LibraryEntry(c, LanguageSpec));

    public override LibraryShelf<ILibraryPath, LibraryEntry> Traverse()
    {
      var shelf = m_library.Traverse();
      return new LibraryShelf<ILibraryPath, LibraryEntry>(shelf.Path, shelf.GetPaths(), shelf.GetCodes().Select(c => new LibraryEntry(c, LanguageSpec)));
    }

    public override LibraryShelf<ILibraryPath, LibraryEntry> Traverse(ILibraryPath path)
    {
      var shelf = m_library.Traverse(path);
      return new LibraryShelf<ILibraryPath, LibraryEntry>(shelf.Path, shelf.GetPaths(), shelf.GetCodes().Select(c => new LibraryEntry(c, LanguageSpec)));
    }

    /// <summary>
    /// Whatever the underlying lookup returns is wrapped in an entry tagged with this library's
    /// language.
    /// </summary>
    public override LibraryEntry FindCode(ICode code) => new LibraryEntry(m_library.FindCode(code), LanguageSpec);
    public override LibraryEntry FindCode(Guid id) => new LibraryEntry(m_library.FindCode(id), LanguageSpec);

    #endregion

    #region ILanguageLibrary

    /// <summary>
    /// Returns the package dependencies for this library.
    /// </summary>
    /// <returns></returns>
    public virtual PackageSpecEntrySet QueryPackageSpecs()
    {
      // The set is computed once per change. The HashSet drops entries that compare equal, so a
      // package named in two codes is kept once when its entries compare equal.
      if (m_packageSpecCache == null)
      {
        var specs = new HashSet<PackageSpecEntry>();
        foreach (var code in GetCodes())
        {
          // Each code is wrapped as a source entry so the specifier can read it with this
          // library's language.
          var sentry = new LibrarySourceEntry(code, LanguageSpec);
          var result = PackageSpecifier.Specify(sentry);

          foreach (var r in result.Packages)
            specs.Add(r);
        }

        m_packageSpecCache = new PackageSpecEntrySet(specs);
      }

      return m_packageSpecCache;
    }

    #endregion

    #region Signature

    public override string Signature
    {
      get
      {
        // Extends the base signature with the base URI and name, then hashes the joined string, so
        // moving or renaming the library gives a different signature.
        var signature = new StringBuilder(base.Signature);
        signature.Append(Base.ToString());
        signature.Append(Name);
        return StorageCharData.ComputeSignature(signature.ToString());
      }
    }

    #endregion


    /// <summary>
    /// Stands in for a library known only by a relative URI and a language spec. Every library
    /// member except the Changed event throws; only the location, serialization and
    /// ToAbsoluteLibrary do work.
    /// </summary>
    protected sealed class LanguageLibraryProxy : ILanguageStoredLibrary
    {
      /// <summary>
      /// Used for serialization; all properties stay null until Read fills them.
      /// </summary>
      [DataConstructor]
      public LanguageLibraryProxy()
      {
      }

      public LanguageLibraryProxy(Uri baseUri, LanguageSpec languageSpec)
      {
        if (baseUri.IsAbsoluteUri)
          throw new LanguageException("Library must have a relative base uri");

        Base = baseUri;
        LanguageSpec = languageSpec;
        Name = baseUri.GetEndpointTitle().ToItemPath();
      }

      public Uri Base { get; private set; }

      public LanguageSpec LanguageSpec { get; private set; }

      public string Name { get; private set; }

      public ILanguageStoredLibrary ToRelativeLibrary(Uri baseUri)
      {
        // A proxy is already relative, so it is returned as is, whatever baseUri is.
        return this;
      }

      public ILanguageStoredLibrary ToAbsoluteLibrary(Uri baseUri)
      {
        if (Base.IsAbsoluteUri)
          throw new LanguageException("Library must have a relative base uri");

        // Resolves the relative location against baseUri, then has the latest language matching
        // the spec create the real library. It throws LanguageMissingException when no language
        // matches.
        var turi = new Uri(baseUri, Base);
        var language = RhinoCode.Languages.QueryLatest(LanguageSpec);
        return language != null
          ? (ILanguageStoredLibrary) language.CreateLibrary(turi)
          : throw new LanguageMissingException(this);
      }

      #region ILibrary

      /// <summary>
      /// One shared exception instance is thrown by every unsupported member.
      /// </summary>
      private static readonly LanguageException s_notsupported = new LanguageException("Not supported on proxy library with relative base");

      public event LibraryEventHandler Changed;
      public PackageSpecEntrySet QueryPackageSpecs() => throw s_notsupported;
      public bool TryBuild(LibraryBuildContext context, out CompileReference reference, out Diagnosis diagnosis) => throw s_notsupported;
      public CompileReference Build(LibraryBuildContext context) => throw s_notsupported;
      public IEnumerable<ILibraryPath> GetPaths() => throw s_notsupported;
      public IEnumerable<ICode> GetCodes() => throw s_notsupported;
      public IEnumerable<ICode> GetCodes(ILibraryPath path) => throw s_notsupported;
      public ILibraryShelf Traverse() => throw s_notsupported;
      public ILibraryShelf Traverse(ILibraryPath path) => throw s_notsupported;
      public bool ContainsCode(ICode code) => throw s_notsupported;
      public bool ContainsCode(Guid id) => throw s_notsupported;
      public ICode FindCode(ICode code) => throw s_notsupported;
      public ICode FindCode(Guid id) => throw s_notsupported;
      public bool Events { get => throw s_notsupported; set => throw s_notsupported; }
      public LibraryEventFilter EventsFilter { get => throw s_notsupported; set => throw s_notsupported; }
      public string Signature => throw s_notsupported;
      public bool Equals(ILibrary other) => throw s_notsupported;

      #endregion

      #region ISerializable

      public void Read(IReader reader)
      {
        // Read Base and languageSpec
        Base = reader.ReadUri("base");
        LanguageSpec = reader.Read<LanguageSpec>("language");
        // Name is not serialized; it is recomputed from the base URI in the same way as the
        // constructor does it.
        Name = Base.GetEndpointTitle().ToItemPath();
      }

      public void Write(IWriter writer)
      {
        // Write Base and LanguageSpec
        writer.WriteUri("base", Base);
        writer.Write("language", LanguageSpec);
      }

      #endregion
    }

    #region Abstract Methods 
    /// <summary>
    /// Builds the library and returns a reference to the compiled library.
    /// </summary>
    /// <param name="context"></param>
    /// <param name="reference"></param>
    /// <param name="diagnosis"></param>
    /// <returns></returns>
    public abstract bool TryBuild(LibraryBuildContext context, out CompileReference reference, out Diagnosis diagnosis);

    /// <summary>
    /// Builds the library and returns a reference to the compiled library.
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    public abstract CompileReference Build(LibraryBuildContext context);
    #endregion
    public abstract LanguageSourceLibrary CreateSourceLibrary();


    /// <inheritdoc />
    public string Name { get; }

    /// <inheritdoc />
    public static bool TryReadLibrary(IReader reader, out ILanguageLibrary library)
    {
      library = null;

      // Reads the same two keys that Write stores, language first.
      var spec = reader.Read<LanguageSpec>("language");
      var query = RhinoCode.Languages.QueryLatest(spec);
      if (query != null)
      {
        var ref_uri = reader.ReadUri("base");
        if (ref_uri.IsAbsoluteUri)
          library = query.CreateLibrary(ref_uri);
        else
          library = new LanguageLibraryProxy(ref_uri, spec);
        return true;
      }

      // No installed language matches the spec, so library stays null and the base URI is not
      // read.
      return false;
    }
    /// <inheritdoc />
    public override void Read(IReader reader) { }

    /// <inheritdoc />
    public override void Write(IWriter writer)
    {
      // Read in this class is empty; these keys are read back through TryReadLibrary.
      writer.WriteUri("base", Base);
      writer.Write("language", LanguageSpec);
    }

    /// <inheritdoc />
    protected override void OnLibraryChanged() {
      base.OnLibraryChanged();
      // Clearing the cache makes the next QueryPackageSpecs rescan the changed codes.
      m_packageSpecCache = null;
    }

  }
}

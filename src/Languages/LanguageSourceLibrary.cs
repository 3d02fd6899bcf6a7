/*
 * Base for source libraries tied to one language spec, addressed by a URI built from the RhinoCode
 * base, the taxon URI, "libs/" and the library name. Entries are wrapped as LibrarySourceEntry
 * under the library's spec, and one constructor copies and rebases entries from another library.
 * Package requirements of all entries are gathered on demand by the package specifier and cached
 * until the library changes. Subclasses supply building into a CompileReference. Serialization
 * stores name and language so TryReadLibrary can recreate the library through the latest matching
 * language.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Text;

namespace Rhino.Runtime.Code.Languages;

public abstract class LanguageSourceLibrary : Library<LibrarySourceEntry>,
    ILanguageSourceLibrary
{
    protected PackageSpecEntrySet? m_packageSpecCache;
    protected ICodeSpecifier<PackageSpecifierResult> PackageSpecifier
    {
        get => m_packageSpecifier;
        // Assigning null falls back to a new PackageSpecifierByText instead of storing null.
        set => m_packageSpecifier = value ?? new PackageSpecifierByText();
    }
    protected ICodeSpecifier<PackageSpecifierResult> m_packageSpecifier = new PackageSpecifierByText();
    public string Name { get; protected set; }
    public new LanguageSpec LanguageSpec => base.LanguageSpec;
    protected LanguageSourceLibrary(LanguageSpec languageSpec, string name) : base(new Uri($"{RhinoCode.Base}{languageSpec.Taxon.ToUri()}libs/{name}"), languageSpec)
    {
        if (languageSpec == LanguageSpec.Any)
        {
            throw new LibraryException("Language spec of a LanguageSourceLibrary must at least specify language family");
        }
        Name = name;
        base.LanguageSpec = languageSpec;
    }
    /// <summary>
    /// The URI comes from the source library's taxon and name, while copied entries get this
    /// library's spec. Only codes matching filterlanguageSpec are copied. Any code URI is made
    /// relative to the source library's Base and re-resolved against this Base.
    /// </summary>
    protected LanguageSourceLibrary(LanguageSpec languageSpec, LanguageSpec filterlanguageSpec, ILanguageLibrary library) : base(new Uri($"{RhinoCode.Base}{library.LanguageSpec.Taxon.ToUri()}libs/{library.Name}"), languageSpec)
    {
        if (languageSpec == LanguageSpec.Any)
        {
            throw new LibraryException("Language spec of a LanguageSourceLibrary must at least specify language family");
        }
        Name = library.Name;
        base.LanguageSpec = languageSpec;
        foreach (var code in library.GetCodes())
        {
            if (filterlanguageSpec.Matches(code.LanguageSpec))
            {
                Uri uri = code.Uri;
                if (code.HasUri())
                {
                    var relUri = library.Base.GetRelativeUri(code.Uri);
                    uri = new Uri(Base, relUri);
                }
                m_codes.Add(new LibrarySourceEntry(code, this.LanguageSpec, uri));
            }
        }
    }
    public virtual void Add(ICode code)
    {
        LockAndAdd(new LibrarySourceEntry(code, this.LanguageSpec));
    }
    public abstract bool TryBuild(LibraryBuildContext context, out CompileReference? reference, out Diagnosis diagnosis);
    public abstract CompileReference Build(LibraryBuildContext context);
    /// <summary>
    /// Runs the specifier over every entry once and merges duplicate packages through the HashSet.
    /// Later calls return the cached set until OnLibraryChanged clears it.
    /// </summary>
    public PackageSpecEntrySet QueryPackageSpecs()
    {
        if (m_packageSpecCache == null)
        {
            HashSet<PackageSpecEntry> packageSet = new HashSet<PackageSpecEntry>();
            foreach (var code in GetCodes())
            {
                var result = PackageSpecifier.Specify(code);
                foreach (var package in result.Packages)
                {
                    packageSet.Add(package);
                }
            }
            m_packageSpecCache = new PackageSpecEntrySet(packageSet);
        }
        return m_packageSpecCache;
    }
    /// <summary>
    /// Appending Name gives libraries with equal base content but different names different
    /// signatures.
    /// </summary>
    public override string Signature
    {
        get
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(base.Signature);
            sb.Append(Name);
            return StorageCharData.ComputeSignature(sb.ToString());
        }
    }
    protected override void OnLibraryChanged()
    {
        base.OnLibraryChanged();
        m_packageSpecCache = null;
    }
    /// <summary>
    /// Returns false without reading further when no registered language matches the stored spec.
    /// Otherwise the library is created by name and then reads the rest.
    /// </summary>
    public static bool TryReadLibrary(IReader reader, out ILanguageLibrary? library)
    {
        library = null;
        var language = RhinoCode.Languages.QueryLatest(reader.Read<LanguageSpec>("language"));
        if (language != null)
        {
            var lib = language.CreateLibrary(reader.ReadString("name"));
            lib.Read(reader);
            library = lib;
            return true;
        }
        return false;
    }
    public override void Read(IReader reader)
    {
        base.Read(reader);
    }
    public override void Write(IWriter writer)
    {
        writer.WriteString("name", Name);
        writer.Write("language", LanguageSpec);
        base.Write(writer);
    }
}

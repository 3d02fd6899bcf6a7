/*
 * Python-family libraries. PythonModule lists deployed entries while hiding anything under
 * __pycache__, and PythonSourceModule deploys source entries to a staging folder and returns a
 * CompileReference to it. Every constructor rejects specs outside the python family and switches
 * package discovery to the Python text specifier. Deploy checks its own cache, then an existing
 * stage, and only then stages afresh, writing each relative library path's codes as files under
 * the staged location and library name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Languages;
public abstract class PythonModule : DeployedLibrary
{
    private const string PYCACHE = "__pycache__";
    public PythonModule(LanguageSpec pythonSpec, Uri uri) : base(pythonSpec, LanguageSpec.Any, uri, false)
    {
        if (pythonSpec.Taxon.Family != "python")
        {
            throw new LibraryException("Language spec must be of python family");
        }
        PackageSpecifier = new PythonPackageSpeciferByText();
    }
    /// <summary>
    /// Filters by substring on the URI text, so any entry whose URI contains __pycache__ anywhere
    /// is excluded.
    /// </summary>
    public override IEnumerable<LibraryEntry> GetCodes()
    {
        return base.GetCodes().Where(c => !c.Uri.ToString().Contains(PYCACHE));
    }
}
#region Source Based Modules
public abstract class PythonSourceModule : DeployedSourceLibrary
{
    protected LibraryCache<CompileReference> m_cache = LibraryCache<CompileReference>.Empty;
    public PythonSourceModule(LanguageSpec pythonSpec, string name) : base(pythonSpec, name, false)
    {
        if (pythonSpec.Taxon.Family != "python")
        {
            throw new LibraryException("Language spec must be of python family");
        }
        PackageSpecifier = new PythonPackageSpeciferByText();
    }
    public PythonSourceModule(LanguageSpec pythonSpec, ILanguageLibrary library)
        : base(pythonSpec, LanguageSpec.Any, library, false)
    {
        if (pythonSpec.Taxon.Family != "python")
        {
            throw new LibraryException("Language spec must be of python family");
        }
        PackageSpecifier = new PythonPackageSpeciferByText();
    }
    /// <summary>
    /// Order matters. A valid cached reference returns without touching the stage, and an already
    /// staged reference is reused next. Only otherwise is a new location staged and filled, with
    /// the new reference cached for this context.
    /// </summary>
    public override CompileReference Deploy(LibraryBuildContext context)
    {
        if (m_cache.IsValid(this, context))
        {
            return m_cache.CachedObject;
        }
        if (RhinoCode.Stage.LanguageLibraries.TryFindStage(this, m_runtime, context, out CompileReference? localReference))
        {
            return localReference;
        }
        if (!RhinoCode.Stage.LanguageLibraries.TryStage(
            this,
            m_runtime,
            context,
            out _,
            out var location))
        {
            throw new LanguageException("Error staging library");
        }
        var localLocation = Path.Combine(location.ToString(), Name);
        foreach (var path in GetPaths())
        {
            // Absolute library paths are left in place; only relative ones are written into the
            // staged folder.
            if (!path.Uri.IsAbsoluteUri)
            {
                DeployLibraryPath(path, localLocation);
            }
        }
        m_cache = new LibraryCache<CompileReference>(this, CompileReference.FromPath(localLocation), context);
        return m_cache.CachedObject;
    }
    private void DeployLibraryPath(LibraryPath libpath, string target)
    {
        string defaultExtension = string.Empty;

        string destination = Path.Combine(target, libpath.ToString());
        destination.EnsureDirectory();
        foreach (var code in Traverse(libpath).Codes)
        {
            string relname;
            var uri = code.Uri;
            // The file name comes from the URI endpoint, else from the title when it already has
            // an extension, else from the title plus the default extension.
            if (uri != null)
            {
                relname = uri.GetEndpointTitle();
            }
            else if (Path.HasExtension(code.Title))
            {
                relname = code.Title;
            }
            else
            {
                // The default extension is looked up once per call from the latest matching
                // language's first storage extension filter and reused for later codes. The first
                // code needing it is written here and skipped below.
                if (string.IsNullOrEmpty(defaultExtension))
                {
                    var language = RhinoCode.Languages.QueryLatest(LanguageSpec);

                    var storageFilter = language?.StorageFilters.OfType<IStorageExtensionFilter>().FirstOrDefault();
                    if (storageFilter != null)
                    {
                        defaultExtension = storageFilter.Extensions.First();
                        relname = code.Title + "." + defaultExtension;
                        File.WriteAllText(Path.Combine(destination, relname), code.Text);
                        continue;
                    }
                }
                relname = code.Title + "." + defaultExtension;
            }
            File.WriteAllText(Path.Combine(destination, relname), code.Text);
        }
    }
}
#endregion

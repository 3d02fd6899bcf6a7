/*
 * Builds a C# library into a compile reference and caches the result until the cache no longer
 * holds for this library and build context. Before compiling, it restores and loads any NuGet
 * packages the library declares. GetReferences and GetSources list what compilation consumes:
 * package references, language runtime references and platform references, plus one source for
 * each code item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Languages
{
  public abstract class CSharpLibrary : CompiledLibrary
  {
    public CSharpLibrary(LanguageSpec csharpSpec, Uri uri) : base(csharpSpec, LanguageSpec.CSharp, uri)
    {
      // Only C#-family specs are accepted; any other family throws LibraryException while the
      // object is being constructed.
      if (csharpSpec.Taxon.Family != "csharp")
        throw new LibraryException("Language spec must be of csharp family");
    }

    #region Compiling

    protected LibraryCache<CompileReference> m_cache = LibraryCache<CompileReference>.Empty;

    public override CompileReference Compile(LibraryBuildContext context)
    {
      if (!m_cache.IsValid(this, context))
      {

        PackageSpecEntrySet packages = QueryPackageSpecs();
        if (packages.Any())
        {
          // Packages restore into the shared user NuGet environment, and progress goes to the
          // context's reporter.
          packages.RestorePackages(NuGetEnvirons.User.Shared, context.ProgressReporter, Base);
          if (packages.TryResolveReferences(NuGetEnvirons.User.Shared, out IEnumerable<CompileReference> references,
            out Diagnosis diagnosis, Base))
          {
            foreach (CompileReference reference in references)
              reference.TryLoad();
          }
          else throw new CompileException(diagnosis);
        }
        else context.ProgressReporter?.Report(ProgressReport.Complete);

        CompileReference csharpRef = this.CompileCSharpLibrary(context);
        m_cache = new LibraryCache<CompileReference>(this, csharpRef, context);
      }
      return m_cache.CachedObject;
    }

    public override IEnumerable<CompileReference> GetReferences(LibraryBuildOptions options)
    {
      // This is an iterator, so resolution and its CompileException happen on first enumeration,
      // not when the method is called.
      if (QueryPackageSpecs().TryResolveReferences(NuGetEnvirons.User.Shared, out IEnumerable<CompileReference> references,
            out Diagnosis diagnosis, Base))
      {
        foreach(CompileReference reference in references)
          yield return reference;
      }
      else throw new CompileException(diagnosis);

      foreach (CompileReference runtimeRef in RhinoCode.Languages.GetRuntimeReferences(LanguageSpec))
        yield return runtimeRef;

      foreach (CompileReference platformRef in RhinoCode.Platforms.GetReferences())
        yield return platformRef;
    }
    public override IEnumerable<CompileSource> GetSources(LibraryBuildOptions options)
    {
      return GetCodes()
        .Select(c => new CompileSource(c));
    }
    #endregion

  }
}

using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Roslyn;
using Rhino.Runtime.Code.Projects;

namespace Rhino.Runtime.Code.Languages
{
  /// <summary>
  /// Represents a collection of C# source code.
  /// </summary>
  public abstract class CSharpSourceLibrary : CompiledSourceLibrary
  {
    protected LibraryCache<CompileReference> m_cache = LibraryCache<CompileReference>.Empty;

    /// <summary>
    /// Initializes a new instance of the <see cref="CSharpSourceLibrary"/> class from a language specification that specifies C# family.
    /// </summary>
    /// <param name="csharpSpec"></param>
    /// <param name="name"></param>
    /// <exception cref="LibraryException"></exception>
    public CSharpSourceLibrary(LanguageSpec csharpSpec, string name)
      : base(csharpSpec, name)
    {
      if (csharpSpec.Taxon.Family != "csharp")
        throw new LibraryException("Language spec must be of csharp family");
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CSharpSourceLibrary"/> class from a language specification that specifies C# family and another library.
    /// </summary>
    /// <param name="csharpSpec"></param>
    /// <param name="library"></param>
    /// <exception cref="LibraryException"></exception>
    public CSharpSourceLibrary(LanguageSpec csharpSpec, ILanguageLibrary library)
      : base(csharpSpec, LanguageSpec.CSharp, library)
    {
      if (csharpSpec.Taxon.Family != "csharp")
        throw new LibraryException("Language spec must be of csharp family");
    }

    /// <summary>
    /// Compiles the library into an assembly.
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    public override CompileReference Compile(LibraryBuildContext context)
    {
      // Return the cached compiled library if possible
      if (!m_cache.IsValid(this, context))
      {
        // Restore the packages before compilation
        var packages = QueryPackageSpecs();
        if (packages.Any())
        {
          packages.RestorePackages(
            environ: NuGetEnvirons.User.Shared,
            progress: context.ProgressReporter,
            Base);

          if (packages.TryResolveReferences(
            environ: NuGetEnvirons.User.Shared,
            references: out var references,
            diagnosis: out var diagnosis,
            baseUri: null))
          {
            foreach (var r in references)
              r.TryLoad();
          }
          else
            throw new CompileException(diagnosis);
        }
        else
          context.ProgressReporter?.Report(ProgressReport.Complete);


        var compiled = this.CompileCSharpLibrary(context);

        // Update the cache
        m_cache = new LibraryCache<CompileReference>(this, compiled, context);
      }

      // Return the cached object
      return m_cache.CachedObject;
    }

    /// <summary>
    /// Gets the references needed to compile the library.
    /// </summary>
    /// <returns></returns>
    public override IEnumerable<CompileReference> GetReferences(LibraryBuildOptions options)
    {
      // Resolve references from the NuGet packages
      if (QueryPackageSpecs().TryResolveReferences(
        environ: NuGetEnvirons.User.Shared,
        references: out var packagereferences,
        diagnosis: out var diagnosis,
        baseUri: Base))
      {
        foreach (var reference in packagereferences)
          yield return reference;
      }
      else
        throw new CompileException(diagnosis);

      // Return the runtime references
      foreach (var reference in RhinoCode.Languages.GetRuntimeReferences(this.LanguageSpec))
        yield return reference;

      // Return the platform references
      foreach (var reference in RhinoCode.Platforms.GetReferences())
        yield return reference;
    }

    /// <summary>
    /// Gets the sources referenced.
    /// </summary>
    /// <returns></returns>
    public override IEnumerable<CompileSource> GetSources(LibraryBuildOptions options) =>
      GetCodes().Select(c => new CompileSource(c));
  }
}

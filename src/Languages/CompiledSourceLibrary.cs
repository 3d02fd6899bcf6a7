/*
 * Counterpart of CompiledLibrary for source libraries, created either by name or by wrapping an
 * existing library under a filter spec. Building leads to compilation the same way: TryBuild goes
 * through TryCompile and Build goes through Compile. Subclasses supply Compile, references and
 * sources.
 */
using System.Collections.Generic;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Languages
{
  public abstract class CompiledSourceLibrary : LanguageSourceLibrary, ICompiledLanguageLibrary
  {
    public CompiledSourceLibrary(LanguageSpec languageSpec, string name) : base(languageSpec, name)
    {
    }
    protected CompiledSourceLibrary(LanguageSpec languageSpec, LanguageSpec filterlanguageSpec, ILanguageLibrary library)
      : base(languageSpec, filterlanguageSpec, library)
    {
    }

    #region Build / Reference handling

    public override bool TryBuild(LibraryBuildContext context, out CompileReference reference, out Diagnosis diagnosis)
    {
      // Cleared first so a failed compile leaves reference null; diagnosis is set by TryCompile.
      reference = null;
      if (TryCompile(context, out CompileReference compiled, out diagnosis))
      {
        reference = compiled;
        return true;
      }
      return false;
    }
    public override CompileReference Build(LibraryBuildContext context)
    {
      // Exceptions from Compile propagate; TryBuild gives the result-and-diagnosis form.
      return Compile(context);
    }
    #endregion

    #region Compiling

    public abstract CompileReference Compile(LibraryBuildContext context);
    
    public virtual bool TryCompile(LibraryBuildContext context, out CompileReference compiled, out Diagnosis diagnosis)
    {
      // Routes to the shared LanguageLibraryExtensions helper.
      return LanguageLibraryExtensions.TryCompile(this, context, out compiled, out diagnosis);
    }

    public abstract IEnumerable<CompileReference> GetReferences(LibraryBuildOptions options);
    public abstract IEnumerable<CompileSource> GetSources(LibraryBuildOptions options);

    #endregion
  }
}

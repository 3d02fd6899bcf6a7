/*
 * Base for URI-backed libraries that are built by compiling. Both build entry points lead to
 * compiling: TryBuild goes through TryCompile, and Build goes straight to Compile. Subclasses
 * supply Compile plus the references and sources that compiling uses.
 */
using System;
using System.Collections.Generic;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Languages
{
  public abstract class CompiledLibrary : LanguageLibrary, ICompiledLanguageLibrary
  {
    public abstract CompileReference Compile(LibraryBuildContext context);

    protected CompiledLibrary(LanguageSpec languageSpec, LanguageSpec filterlanguageSpec, Uri uri) 
      : base(languageSpec, filterlanguageSpec, uri)
    {
    }

    #region Build / Reference handling

    public override bool TryBuild(LibraryBuildContext context, out CompileReference reference, out Diagnosis diagnosis)
    {
      // reference stays null on failure, while diagnosis comes from TryCompile either way.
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
      // No exception is caught here, so failures from Compile reach the caller.
      return Compile(context);
    }
    #endregion

    #region Compiling

    public virtual bool TryCompile(LibraryBuildContext context, out CompileReference compiled, out Diagnosis diagnosis)
    {
      // Routes to the shared extension helper; subclasses may override this to change it.
      return LanguageLibraryExtensions.TryCompile(this, context, out compiled, out diagnosis);
    }
    public abstract IEnumerable<CompileReference> GetReferences(LibraryBuildOptions options);
    public abstract IEnumerable<CompileSource> GetSources(LibraryBuildOptions options);

    #endregion

  }
}

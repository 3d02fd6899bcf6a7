/*
 * A language library that compiles to a CompileReference, either through TryCompile, which also
 * gives a Diagnosis, or through Compile; it can also list references and sources for given build
 * options.
 */
using System.Collections.Generic;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Languages
{
    public interface ICompiledLanguageLibrary : ILanguageLibrary
    {
        bool TryCompile(LibraryBuildContext context, out CompileReference compiled, out Diagnosis diagnosis);
        CompileReference Compile(LibraryBuildContext context);

        IEnumerable<CompileReference> GetReferences(LibraryBuildOptions options);
        IEnumerable<CompileSource> GetSources(LibraryBuildOptions options);
    }
}

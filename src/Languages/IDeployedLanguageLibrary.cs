/*
 * A language library that is deployed instead of compiled, giving a CompileReference through
 * TryDeploy, together with a Diagnosis, or through Deploy.
 */
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Languages
{
    public interface IDeployedLanguageLibrary : ILanguageLibrary
    {
        bool TryDeploy(LibraryBuildContext context, out CompileReference deployed, out Diagnosis diagnosis);
        CompileReference Deploy(LibraryBuildContext context);
    }
}

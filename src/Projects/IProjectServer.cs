/*
 * Serves projects for a platform. It creates a project with or without an IStorage and lists Param
 * arguments for a language spec or for a project's code. It prepares a RunContext either way,
 * returning a bool, and invokes a named endpoint with an InvokeContext.
 */
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Storage;
using System.Collections.Generic;

namespace Rhino.Runtime.Code.Projects
{
    public interface IProjectServer
    {
        ProjectServerIdentity Id { get; }
        IPlatform Platform { get; }
        IEnumerable<IStorageFilter> StorageFilters { get; }

        IProject CreateProject();
        IProject CreateProject(IStorage storage);

        IEnumerable<Param> GetArguments(LanguageSpec languageSpec);
        IEnumerable<Param> GetArguments(IProject project, Code code);

        bool TryPrepareContext(LanguageSpec languageSpec, RunContext context);

        bool TryPrepareContext(IProject project, Code code, RunContext context);

        bool TryInvoke(string endpoint, InvokeContext context);
    }
}

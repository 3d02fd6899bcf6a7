/*
 * Abstract base for project servers: subclasses supply identity, platform, storage filters,
 * blank-project creation, argument lists, run-context preparation and endpoint invocation, and
 * loading from storage builds on the blank-project factory.
 */
using System.Collections.Generic;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Projects
{
  public abstract class ProjectServer : IProjectServer
  {
    #region members - instance

    public abstract ProjectServerIdentity Id
    { get; }

    public abstract IPlatform Platform
    { get; }

    public abstract IEnumerable<IStorageFilter> StorageFilters
    { get; }

    public abstract IProject CreateProject();

    /// <summary>
    /// Makes a blank project through the abstract factory, then fills it from storage; the cast
    /// requires every such project to implement IStorable, else InvalidCastException.
    /// </summary>
    public virtual IProject CreateProject(IStorage storage)
    {
      IProject project = CreateProject();
      ((IStorable)project).Load(storage);
      return project;
    }

    public abstract IEnumerable<Param> GetArguments(LanguageSpec languageSpec);

    public abstract IEnumerable<Param> GetArguments(IProject project, Code code);

    public abstract bool TryPrepareContext(LanguageSpec languageSpec, Execution.RunContext context);

    public abstract bool TryPrepareContext(IProject project, Code code, Execution.RunContext context);

    public abstract bool TryInvoke(string endpoint, InvokeContext context);

    #endregion
  }
}

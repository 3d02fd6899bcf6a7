/*
 * Defines a project: a library that is also serializable and storable. It holds code entries
 * addressed by Guid or ProjectPath, along with libraries, resources, and build and publish
 * targets. Codes are added, found and removed as ProjectCode values. The tree can be read flat
 * through GetPaths and GetCodes, or walked as IProjectShelf nodes through Traverse. Build and
 * Publish run against a Host, with or without an explicit target, and report through
 * IProgress<ProgressReport>. Three events carry args for library, resource and storage changes.
 */
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;
using System;
using System.Collections.Generic;

namespace Rhino.Runtime.Code.Projects 
{
    /// <summary>
    /// Unlike the generic form below it, this handler receives a Code rather than the project.
    /// </summary>
    public delegate void ProjectEventHandler(Code code);
    public delegate void ProjectEventHandler<TEventArgs>(IProject project, TEventArgs args)
        where TEventArgs : EventArgs;
    public delegate void ProjectLibrariesChangedEventHandler(ProjectLibraries libraries, ProjectLibrariesChangedEventArgs args);
    public delegate void ProjectResourcesChangedEventHandler(ProjectResources resources, ProjectResourcesChangedEventArgs args);

    public interface IProject : ILibrary, ISerializable, IStorable
    {
        Guid Id { get; }
        ProjectIdentity Identity { get; }
        ProjectSettings Settings { get; }
        IProjectServer Server { get; }

        event ProjectEventHandler<ProjectLibrariesSetEventArgs> LibrariesSet;
        event ProjectEventHandler<ProjectResourcesSetEventArgs> ResourcesSet;
        event ProjectEventHandler<ProjectStorageSetEventArgs> StorageSet;

        ProjectCode Add(ICode code);
        ProjectCode Add(ProjectPath path, ICode code);
        /// <summary>
        /// Remove by Guid returns a ProjectCode, while Remove by path returns only a bool.
        /// </summary>
        ProjectCode Remove(Guid id);
        bool Remove(ProjectPath path);
        ProjectCode Find(ICode code);
        ProjectCode Find(Guid id);
        ProjectLibraries Libraries { get; }
        ProjectResources Resources { get; }
        IEnumerable<ProjectBuildTarget> BuildTargets { get; }
        IEnumerable<ProjectPublishTarget> PublishTargets { get; }

        void Build(Rhino.Runtime.Code.Platform.Host host, System.IProgress<ProgressReport> progress);
        void Build(Rhino.Runtime.Code.Platform.Host host, ProjectBuildTarget target, System.IProgress<ProgressReport> progress);

        void Publish(Rhino.Runtime.Code.Platform.Host host, System.IProgress<ProgressReport> progress);
        void Publish(Rhino.Runtime.Code.Platform.Host host, ProjectPublishTarget target, System.IProgress<ProgressReport> progress);

        IEnumerable<ProjectPath> GetPaths();
        IEnumerable<ProjectCode> GetCodes();
        IEnumerable<ProjectCode> GetCodes(ProjectPath path);
        IProjectShelf Traverse();
        IProjectShelf Traverse(ProjectPath path);
    }
}

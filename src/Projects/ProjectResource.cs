using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;
using System;
using System.Reflection;

namespace Rhino.Runtime.Code.Projects
{
  /// <summary>
  /// Represents a resource file within a project.
  /// </summary>
  public sealed class ProjectResource : LibraryResource
  {
    /// <summary>
    /// Gets whether or not the resource is an assembly.
    /// </summary>
    public bool IsAssembly => AssemblyPathSpec.IsAssemblyFile(Uri.ToString());

    /// <summary>
    /// Initializes a new (empty) library resource reference.
    /// </summary>
    [DataConstructor]
    private ProjectResource()
      : base()
    {
    }

    /// <summary>
    /// Initailizes a new project resource.
    /// </summary>
    /// <param name="resourceUri">The URI to the external library or project;
    /// may be relative to that of its parent <see cref="CsProject"/>.</param>
    public ProjectResource(System.Uri resourceUri)
      : base(resourceUri)
    {
    }

    /// <summary>
    /// Initailizes a new project resource by its Resource ID.
    /// </summary>
    /// <param name="id">The <see cref="Guid"/> identifier of the library project.</param>
    /// <param name="resourceUri">The URI to the external library or project;
    /// may be relative to that of its parent <see cref="CsProject"/>.</param>
    public ProjectResource(Guid id, Uri resourceUri) : base(id, resourceUri)
    {
    }
    /// <summary>
    /// Instantiates a new resource that is a duplicate of the given one.
    /// </summary>
    /// <param name="resource">The <see cref="ProjectResource"/> to duplicate.</param>
    private ProjectResource(ProjectResource resource)
      : base(resource)
    {
    }

    public bool TryLoadAssembly(out Assembly assembly)
    {
      if (Uri.IsFile && IsAssembly)
      {
        try
        {
          assembly = AssemblyPathSpec.LoadAssembly(Uri.ToPath(), null);
          return true;
        }
        catch { }
      }
      assembly = default;
      return false;
    }

    /// <summary>
    /// Clone this Resource.
    /// </summary>
    /// <returns></returns>
    public override LibraryResource Clone()
    {
      return new ProjectResource(this);
    }
  }
}

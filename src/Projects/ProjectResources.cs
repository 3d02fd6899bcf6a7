/*
 * Holds the ProjectResource entries of a code project on top of the generic library resource set.
 * It can rebase every entry against a project URI, producing a new set and leaving this one as it
 * is. It also turns each change notification from the base set into a Changed event with
 * project-typed arguments.
 */
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Serialization;
using System;
using System.Collections.Generic;

namespace Rhino.Runtime.Code.Projects
{
  /// <summary>
  /// Represents a collection of resources used by a Code Project.
  /// </summary>
  public class ProjectResources : LibraryResourceSet<ProjectResource>
  {
    /// <summary>
    /// Occurs when a project resource has changed.
    /// </summary>
    public event ProjectResourcesChangedEventHandler Changed;

    /// <inheritdoc cref="LibraryResourceSet{TResource}.LibraryResourceSet()"/>
    [DataConstructor]
    public ProjectResources() : base() { }

    /// <inheritdoc cref="LibraryResourceSet{TResource}.LibraryResourceSet(IEnumerable{TResource})"/>
    public ProjectResources(IEnumerable<ProjectResource> resources) : base(resources) { }

    /// <summary>
    /// Passes every resource to ToRelativeResource, even when projectUri is itself relative; each
    /// result is cast back to ProjectResource, so a conversion that returned another resource type
    /// would throw InvalidCastException here.
    /// </summary>
    public ProjectResources ToRelativeResources(Uri projectUri)
    {
      var relativeResources = new List<ProjectResource>();
      foreach (var resource in m_resources)
      {
        relativeResources.Add((ProjectResource)resource.ToRelativeResource(projectUri));
      }
      return new ProjectResources(relativeResources);
    }

    /// <summary>
    /// Mirrors ToRelativeResources, making each entry absolute against projectUri and returning the
    /// entries in a new set.
    /// </summary>
    public ProjectResources ToAbsoluteResources(Uri projectUri)
    {
      var absoluteResources = new List<ProjectResource>();
      foreach (var resource in m_resources)
      {
        absoluteResources.Add((ProjectResource)resource.ToAbsoluteResource(projectUri));
      }
      return new ProjectResources(absoluteResources);
    }

    /// <summary>
    /// Lets the base set build entries from a bare URI, so that items added by URI become
    /// ProjectResource instances.
    /// </summary>
    protected override ProjectResource Create(Uri resourceUri) => new ProjectResource(resourceUri);

    /// <summary>
    /// Subscribers receive this set as the sender, with the base change kind and the affected
    /// resource copied into the event arguments.
    /// </summary>
    protected override void OnSetChanged(EventArgs args) => Changed?.Invoke(this, new ProjectResourcesChangedEventArgs(args.Kind, args.Resource));
  }

  public class ProjectResourcesChangedEventArgs : LibraryResourceSet<ProjectResource>.EventArgs
  {
    public ProjectResourcesChangedEventArgs(Kinds changeKind, ProjectResource resource) : base(changeKind, resource)
    {
    }
  }
}

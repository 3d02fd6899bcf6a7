/*
 * Maintains a set of library resources for a language. Resources are added by path, Uri or
 * instance and removed by id or instance, and OnSetChanged is raised only when the set actually
 * changes. Subclasses decide how a Uri becomes a resource and how change notices are delivered.
 * Lookups match by id, or by title or Uri text, and the whole set serializes as one array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;

#nullable enable

namespace Rhino.Runtime.Code.Languages;

public abstract class LibraryResourceSet<TResource>
  : ISerializable, IEnumerable<TResource>
  where TResource : LibraryResource
{
  public class EventArgs : System.EventArgs
  {
    public enum Kinds
    {
      Added,
      Removed
    }

    public Kinds Kind { get; }

    public TResource Resource { get; }

    public EventArgs(Kinds changeKind, TResource resource)
    {
      Kind = changeKind;
      Resource = resource;
    }
  }

  /// <summary>
  /// Duplicate detection relies on the resource type's Equals and GetHashCode, so adding an equal
  /// resource again changes nothing and raises no event.
  /// </summary>
  protected readonly HashSet<TResource> m_resources = new();

  #region Construction

  protected LibraryResourceSet()
  {
    m_resources = new();
  }

  protected LibraryResourceSet(IEnumerable<TResource> resources)
  {
    m_resources = new(resources);
  }

  #endregion

  protected abstract TResource Create(Uri resourceUri);

  protected abstract void OnSetChanged(EventArgs args);

  #region Resource Management

  /// <summary>
  /// The path is turned into a Uri and passed to Create before the duplicate check, so a new
  /// resource object is built even when an equal one is already in the set.
  /// </summary>
  public void Add(string resourcePath)
    => Add(Create(resourcePath.ToUri()));

  public void Add(Uri resourceUri)
    => Add(Create(resourceUri));

  public void Add(TResource resource)
  {
    if (m_resources.Add(resource))
    {
      OnSetChanged(new(EventArgs.Kinds.Added, resource!));
    }
  }

  /// <summary>
  /// An unknown id is ignored silently, with no exception and no event.
  /// </summary>
  public void Remove(Guid id)
  {
    if ((Find(id) is TResource resource))
    {
      Remove(resource);
    }
  }

  public void Remove(TResource resource)
  {
    if (m_resources.Remove(resource))
    {
      OnSetChanged(new(EventArgs.Kinds.Removed, resource!));
    }
  }

  public bool Contains(Guid id)
  {
    return m_resources.Any(r => r.Id == id);
  }

  public bool Contains(string title)
  {
    // Accepts either the title or the Uri's string form, so a path-like string can find a resource
    // whose title differs from it.
    return m_resources.Any(r => r.Title == title || r.Uri.ToString() == title);
  }

  public TResource? Find(Guid id)
  {
    return m_resources.FirstOrDefault(r => r.Id == id);
  }

  public TResource? Find(string title)
  {
    return m_resources.FirstOrDefault(r => r.Title == title || r.Uri.ToString() == title);
  }

  #endregion

  IEnumerator IEnumerable.GetEnumerator()
  {
    return GetEnumerator();
  }

  public IEnumerator<TResource> GetEnumerator() => m_resources.GetEnumerator();

  #region ISerializable Interface

  public virtual void Read(IReader reader)
  {
    // Merges the stored resources into the current set instead of replacing it, and raises no
    // change events while doing so.
    if (reader.TryReadArray(out TResource[]? references))
      m_resources.UnionWith(references!);
  }

  public virtual void Write(IWriter writer)
  {
    // An empty set writes nothing at all, not even an empty array.
    if (m_resources.Any())
      writer.WriteArray(m_resources);
  }

  #endregion
}

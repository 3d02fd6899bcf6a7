/*
 * Base class for library items located by a uri, with an id and a title taken from the uri's
 * endpoint. Subclasses supply Clone, which the relative and absolute conversions use to return a
 * changed copy, leaving the original untouched. Equality and hashing use only the uri.
 */
using System;

using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;


namespace Rhino.Runtime.Code
{
  public abstract class LibraryResource : ISerializable, IEquatable<LibraryResource>
  {
    public string Title { get; protected set; }
    public Uri Uri { get; protected set; }
    /// <summary>
    /// A new Guid is made for each instance, unless a constructor or Read sets Id explicitly.
    /// </summary>
    public Guid Id { get; protected set; } = Guid.NewGuid();

    [DataConstructor]
    protected LibraryResource() { }
    protected LibraryResource(Uri resourceUri)
    {
      Uri = resourceUri;
      Title = Uri.GetEndpointTitle();
    }
    protected LibraryResource(Guid id, Uri resourceUri) : this(resourceUri)
    {
      Id = id;
    }
    /// <summary>
    /// Copies the id as well, so a clone stays the same resource and is not a new one.
    /// </summary>
    protected LibraryResource(LibraryResource resource)
    {
      Id = resource.Id;
      Title = resource.Title;
      Uri = resource.Uri;
    }

    public abstract LibraryResource Clone();

    public virtual LibraryResource ToRelativeResource(Uri projectUri)
    {
      var relativeResource = (LibraryResource)this;

      // When projectUri is relative, the same instance is returned without cloning. When
      // projectUri is absolute, a clone is always returned, even if its uri is left unchanged.
      if (projectUri.IsAbsoluteUri)
      {
        relativeResource = this.Clone();

        if (this.Uri.IsAbsoluteUri && projectUri.IsBaseOf(relativeResource.Uri))
          relativeResource.Uri = projectUri.GetRelativeUri(relativeResource.Uri);
      }

      return relativeResource;
    }

    public virtual LibraryResource ToAbsoluteResource(Uri projectUri)
    {
      var absoluteResource = (LibraryResource)this;

      if (projectUri.IsAbsoluteUri)
      {
        absoluteResource = this.Clone();

        // Only relative uris are resolved against the project uri. An absolute one is kept as it
        // is in the clone.
        if (!this.Uri.IsAbsoluteUri)
          absoluteResource.Uri = new Uri(projectUri, this.Uri);
      }

      return absoluteResource;
    }

    public bool Equals(LibraryResource other)
    {
      if (other == null)
        return false;

      // Two resources with different ids but the same uri are equal.
      return this.Uri.Equals(other.Uri);
    }

    public override bool Equals(object obj)
    {
      return this.Equals(obj as LibraryResource);
    }

    public override int GetHashCode()
    {
      return Uri != null ? Uri.GetHashCode() : 0;
    }

    public virtual void Read(IReader reader)
    {
      Id = reader.ReadGuid("id");
      Uri = reader.ReadUri("uri");

      // The title is not stored. It is rebuilt from the uri on every read, so it always matches
      // the uri's endpoint.
      Title = Uri.GetEndpointTitle();
    }

    public virtual void Write(IWriter writer)
    {
      writer.WriteGuid("id", Id);
      writer.WriteUri("uri", Uri);
    }
  }
}

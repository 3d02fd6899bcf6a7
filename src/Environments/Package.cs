/*
 * Base for packages whose id and version are fixed at construction and checked there; the
 * descriptive fields default to empty and only derived types set them.
 */
using System;

namespace Rhino.Runtime.Code.Environments
{
  public abstract class Package : IPackage
  {
    public string Id { get; }

    public PackageVersion Version { get; }

    public TargetArchitecture Architecture { get; protected set; }

    public string Title { get; protected set; } = string.Empty;

    public string Description { get; protected set; } = string.Empty;

    public string Authors { get; protected set; } = string.Empty;

    public string License { get; protected set; } = string.Empty;

    public string Copyright { get; protected set; } = string.Empty;

    public string Tags { get; protected set; } = string.Empty;

    protected Package(string id, PackageVersion version)
    {
      // An id that is empty or only whitespace is also rejected, with an ArgumentNullException.
      if (string.IsNullOrWhiteSpace(id))
        throw new ArgumentNullException(nameof(id));

      if (version is null)
        throw new ArgumentNullException(nameof(version));

      Id = id;
      Version = version;
    }

    /// <summary>
    /// Gives the id, then "==" and the version, then the architecture in parentheses.
    /// </summary>
    public override string ToString() => $"{Id}=={Version} ({Architecture})";
  }
}

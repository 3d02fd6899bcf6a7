/*
 * Package metadata backed by a resource embedded in an assembly. The id is passed in, and the
 * version is taken from the carrying assembly's version; the descriptive fields start empty and
 * derived classes set them.
 */
using System;
using System.IO.Compression;
using System.Reflection;

namespace Rhino.Runtime.Code.Environments
{
  public abstract class EmbeddedPackage : EmbeddedResource, IPackage
  {
    public string Id { get; protected set; }

    public PackageVersion Version { get; protected set; }

    public TargetArchitecture Architecture { get; protected set; }

    public string Title { get; protected set; } = string.Empty;

    public string Description { get; protected set; } = string.Empty;

    public string Authors { get; protected set; } = string.Empty;

    public string License { get; protected set; } = string.Empty;

    public string Copyright { get; protected set; } = string.Empty;

    public string Tags { get; protected set; } = string.Empty;

    public EmbeddedPackage(string id, Assembly assembly, string key) : base(assembly, key)
    {
      Id = id;
      Version = new PackageVersion(assembly.GetName().Version);
    }

  }
}

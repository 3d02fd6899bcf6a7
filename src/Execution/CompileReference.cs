/*
 * Describes something to compile against: a file path, a loaded assembly, or a compiled-language
 * library's assembly file. It becomes a Roslyn MetadataReference when its file exists. The static
 * From factories and the implicit conversions from string and Assembly pick the subclass. Each
 * subclass fills Name, Path, PathExists and IsAssembly in its constructor and supplies its own
 * loading and Signature. Equality looks only at Name and PathExists, so Path takes no part in it.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.CodeAnalysis;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;
using static Rhino.Runtime.Code.RhinoCode;

namespace Rhino.Runtime.Code.Execution
{
  public abstract class CompileReference : IEquatable<CompileReference>
  {
    public string Name { get; protected set; } = string.Empty;
    public string Path { get; protected set; } = string.Empty;

    public abstract string Signature { get; }

    public abstract bool TryLoad();
    public abstract bool TryLoad(out Assembly assembly);

    public static CompileReference FromPath(string path) =>
      new PathReference(path);

    public static CompileReference FromPath(Uri uri) =>
      new PathReference(uri);

    public static CompileReference FromAssembly(Assembly assembly) =>
      new AssemblyReference(assembly);

    public static CompileReference FromCompiledLanguageLibrary(
      ICompiledLanguageLibrary library,
      string path) =>
      new LibraryAssemblyReference(library, path);

    public bool PathExists { get; protected set; }

    public bool IsAssembly { get; protected set; }

    public bool TryCreateMetadataReference(
      out MetadataReference? metadataReference)
    {
      metadataReference = default;

      // Without an existing file there is nothing for the compiler to read, so no reference is
      // made.
      if ( !PathExists ) return false;

      metadataReference = MetadataReference.CreateFromFile(this.Path);
      return true;
    }

    public static implicit operator CompileReference(string path) =>
      FromPath(path);

    public static implicit operator CompileReference(Assembly assembly) =>
      FromAssembly(assembly);

    public bool Equals(CompileReference? other)
    {
      if (other is null) return false;
      // The hash is Name's hash, so the hash check only pre-filters. Path is not compared:
      // "lib/A.dll" and "other/A.dll" share Name "A" and, if both files exist, compare equal.
      return GetHashCode() == other.GetHashCode()
        && Name == other.Name
        && PathExists == other.PathExists;
    }
    public override int GetHashCode() => Name.GetHashCode();
  }

  internal class PathReference : CompileReference
  {
    public PathReference(string path)
    {
      // Name starts as the file name with its extension. When AssemblyPathSpec reports an assembly
      // file, it is replaced below by the name without extension, e.g. "Foo.dll" becomes "Foo".
      Name = global::System.IO.Path.GetFileName(path);
      Path = path;

      PathExists = File.Exists(Path);
      IsAssembly = AssemblyPathSpec.IsAssemblyFile(Path);

      if (IsAssembly)
        Name = global::System.IO.Path.GetFileNameWithoutExtension(path);
    }

    public PathReference(Uri uri)
    {
      // URIs that are not file URIs throw here, before any property is set.
      if ( !uri.IsFile )
        throw new InvalidDirectoryUriException(uri);

      if (!uri.IsAbsoluteUri)
        throw new InvalidAbsoluteUriException(uri);

      // Here Name comes from the URI's endpoint title and, unlike in the string constructor, is
      // not trimmed for assemblies afterwards.
      Name = uri.GetEndpointTitle();
      Path = uri.ToPath().ToItemPath();
      PathExists = File.Exists(Path);
      IsAssembly = AssemblyPathSpec.IsAssemblyFile(Path);
    }

    public override bool TryLoad()
    {
      return TryLoad(out _);
    }

    public override bool TryLoad(out Assembly? assembly)
    {
      assembly = default;
      // Files that are not assemblies are never loaded and report false.
      if ( !IsAssembly ) return false;
      return AssemblyPathSpec.TryLoadAssembly(Path, out assembly);
    }

    public override string Signature => Path.ComputeSignature();
  }

  internal class AssemblyReference : CompileReference
  {
    public Assembly Assembly { get; }

    public Version Version { get; }

    public AssemblyReference(Assembly assembly)
    {
      // Dynamic assemblies have no backing file to reference, so they are refused.
      if (assembly.IsDynamic)
        throw new ArgumentException(
          "Can not reference assembly that is not stored");

      Assembly = assembly;
      IsAssembly = true;

      var assemblyName = assembly.GetName();
      Name = assemblyName.Name;
      Version = assemblyName.Version;
      Path = Assembly.Location;
      // Location is empty for assemblies loaded from bytes, which this check covers before asking
      // the file system.
      PathExists = !string.IsNullOrEmpty(Path) && File.Exists(Path);
    }

    /// <summary>
    /// Loads the file first, then sets every property through the assembly constructor.
    /// </summary>
    public AssemblyReference(string path) : this(Assembly.LoadFrom(path))
    {
    }

    /// <summary>
    /// The assembly is already held, so loading always succeeds.
    /// </summary>
    public override bool TryLoad()
    {
      return true;
    }

    public override bool TryLoad(out Assembly? assembly)
    {
      assembly = Assembly;
      return true;
    }

    /// <summary>
    /// The signature depends only on the assembly name, not on its version or path.
    /// </summary>
    public override string Signature => Name.ComputeSignature();

    public override int GetHashCode()
    {
      return Name.GetHashCode();
    }
  }

  internal class LibraryAssemblyReference : AssemblyReference
  {
    public ICompiledLanguageLibrary Library { get; }

    public LibraryAssemblyReference(
      ICompiledLanguageLibrary library,
      string path) :
      base(path)
    {
      Library = library;
    }

    public override bool TryLoad()
    {
      return TryLoad(out _);
    }

    /// <summary>
    /// Loads again from Path on each call instead of returning the Assembly captured by the base
    /// constructor. Load failures are logged and reported as false.
    /// </summary>
    public override bool TryLoad(out Assembly? assembly)
    {
      assembly = null;

      if (!IsAssembly)
        return false;

      try
      {
        assembly = Assembly.LoadFrom(Path);
        return true;
      }
      catch (Exception e)
      {
        Logger!.Error($"Failed to load library assembly {Path} | {e}");
        return false;
      }
    }

    /// <summary>
    /// The signature comes from the library, so it follows the library rather than the assembly
    /// name.
    /// </summary>
    public override string Signature => Library.Signature;
  }
}

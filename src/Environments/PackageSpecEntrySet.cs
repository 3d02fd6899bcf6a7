/*
 * Holds package specs parsed from code, each tied to the line it came from and its spec text, and
 * groups them into a set that restores, resolves and fingerprints them. PackageSpecEntry yields
 * its specs lazily and loads any assembly whose path resolves as it goes. PackageSpecEntrySet
 * feeds each entry's inspected specs to an environ to restore packages. It also turns assembly and
 * NuGet entries into compile references or error diagnostics, and hashes the signatures of all
 * entries into one string that decides equality.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Environments;

/// <summary>
/// PackageSpecs definitions applied to code
/// </summary>
public class PackageSpecEntry
{
  /// <summary>
  /// Line number this result targets
  /// </summary>
  public int LineNumber { get; }

  /// <summary>
  /// PackageSpecs
  /// </summary>
  public PackageSpecSet PackageSpecs { get; }

  /// <summary>
  /// Original spec text
  /// </summary>
  public string SpecText { get; } = string.Empty;

  /// <summary>
  /// Every public constructor chains here and then sets PackageSpecs itself; SpecText keeps the
  /// string it is given.
  /// </summary>
  private PackageSpecEntry(int lineNumber, string specText)
  {
    LineNumber = lineNumber;
    SpecText = specText;
  }

  public PackageSpecEntry(int lineNumber, string spec, string specText) : this(lineNumber, specText)
  {
    PackageSpecs = new PackageSpecSet(new[] { new PackageSpec(spec) });
  }

  public PackageSpecEntry(int lineNumber, string id, PackageVersionSpec version, string specText) : this(lineNumber, specText)
  {
    PackageSpecs = new PackageSpecSet(new[] { new PackageSpec(id, version) });
  }

  public PackageSpecEntry(int lineNumber, PackageSpec spec, string specText) : this(lineNumber, specText)
  {
    PackageSpecs = new PackageSpecSet(new[] { spec });
  }

  /// <summary>
  /// Throws when the set built from specs holds no spec, so an entry never stands for nothing. The
  /// check runs after PackageSpecSet is built.
  /// </summary>
  public PackageSpecEntry(int lineNumber, IEnumerable<PackageSpec> specs, string specText) : this(lineNumber, specText)
  {
    PackageSpecs = new PackageSpecSet(specs);
    if (PackageSpecs.Count == 0)
      throw new ArgumentException("specs must contain at least one package spec");
  }

  /// <summary>
  /// Copies the line and the text, and takes the source's PackageSpecs as is instead of building a
  /// new set.
  /// </summary>
  public PackageSpecEntry(PackageSpecEntry specEntry) : this(specEntry.LineNumber, specEntry.SpecText)
  {
    PackageSpecs = specEntry.PackageSpecs;
  }


  public IEnumerable<PackageSpec> GetPackageSpecs(Uri? baseUri = null, bool skipPathSpecs = true)
  {
    return GetPackageSpecs(PackageSpecs, baseUri, skipPathSpecs);
  }

  /// <summary>
  /// Filters the same way as GetPackageSpecs, but over the specs returned by
  /// PackageSpecSet.GetInspectedPackageSpecs.
  /// </summary>
  public IEnumerable<PackageSpec> GetInspectedPackageSpecs(Uri? baseUri = null, bool skipPathSpecs = true)
  {
    return GetPackageSpecs(PackageSpecs.GetInspectedPackageSpecs(), baseUri, skipPathSpecs);
  }

  /// <summary>
  /// Lazy iterator, so nothing is resolved or loaded until it is enumerated. A path spec that
  /// resolves against baseUri to an AssemblyPathSpec has its assembly loaded, and is then dropped
  /// when skipPathSpecs is true. Every other spec, resolved or not, is yielded as the original
  /// object, not the resolved one.
  /// </summary>
  protected IEnumerable<PackageSpec> GetPackageSpecs(IEnumerable<PackageSpec> packageSpecs, Uri? baseUri = null, bool skipPathSpecs = true)
  {
    foreach (var pkgSpec in packageSpecs)
    {
      if (pkgSpec is PackagePathSpec pathSpec && pathSpec.TryGetPath(out PackagePathSpec packagePathSpec, baseUri))
      {
        if (packagePathSpec is AssemblyPathSpec assemblyPathSpec)
        {
          assemblyPathSpec.LoadAssembly();

          if (skipPathSpecs)
            continue;
        }

        yield return pkgSpec;
      }
      else
      {
        yield return pkgSpec;
      }
    }
  }
}

/// <summary>
/// Package Specifier results signature
/// </summary>
public class PackageSpecEntrySet : IReadOnlyCollection<PackageSpecEntry>, IEquatable<PackageSpecEntrySet>
{
  /// <summary>
  /// Protected HashSet of package specs
  /// </summary>
  protected readonly HashSet<PackageSpecEntry> m_pkgSpecEntries;

  /// <summary>
  /// Number of unique package specs
  /// </summary>
  public int Count => m_pkgSpecEntries.Count;

  public PackageSpecEntrySet(IEnumerable<PackageSpecEntry> pkgs)
  {
    // Duplicates collapse by the entries' own equality, so Count can be smaller than the input.
    m_pkgSpecEntries = pkgs.ToHashSet();
  }

  public bool Contains(PackageSpecEntry item)
  {
    return m_pkgSpecEntries.Contains(item);
  }


  /// <summary>
  /// Restore packages for package spec results
  /// </summary>
  /// <param name="environ"></param>
  /// <param name="progress"></param>
  /// <returns></returns>
  public IEnumerable<IPackage> RestorePackages(IEnviron environ, IProgress<ProgressReport>? progress = null, Uri? baseUri = null)
  {
    // The finally reports Complete whenever progress is given, even when AddPackages throws.
    try
    {
      var packages = new List<IPackage>();
      var hasProgress = progress is not null;

      foreach (var entry in m_pkgSpecEntries)
      {
        // Inspected specs with the default skipPathSpecs, so assemblies are loaded here and path
        // specs never reach AddPackages.
        var pkgSpecs = entry.GetInspectedPackageSpecs(baseUri).ToArray();

        if (hasProgress)
        {
          packages.AddRange(environ.AddPackages(pkgSpecs, progress));
        }
        else
        {
          packages.AddRange(environ.AddPackages(pkgSpecs));
        }
      }

      // Packages are collected per entry, and the hash set drops duplicates that several entries
      // share.
      return packages.ToHashSet();
    }
    finally
    {
      progress?.Report(ProgressReport.Complete);
    }
  }

  public bool TryResolveReferences(Code code, out IEnumerable<CompileReference> references, out Diagnosis? diagnosis)
  {
    return TryResolveReferences(code.Environ, out references, out diagnosis, code.Uri);
  }

  /// <summary>
  /// Runs an assembly pass and then a NuGet pass, collecting references and errors from both. A
  /// single error fails the whole call: references comes back null even if others resolved, so
  /// callers must check the return value first.
  /// </summary>
  public bool TryResolveReferences(IEnviron environ, out IEnumerable<CompileReference> references, out Diagnosis? diagnosis, Uri? baseUri = null)
  {
    var compileReferences = new List<CompileReference>();
    var diagnostics = new List<Diagnostic>();

    // Diagnostics need a non-null Uri, but TryGetPath below still gets the raw baseUri, which may
    // be null.
    var uri = baseUri ?? StorageExtensions.EmptyUri;

    foreach (var assemblyEntry in m_pkgSpecEntries.OfType<AssemblySpecEntry>())
    {
      // Uses the raw PackageSpecs, not the inspected ones, so this pass resolves paths without
      // loading assemblies.
      foreach (var pkgPathSpec in assemblyEntry.PackageSpecs.OfType<AssemblyPathSpec>())
      {
        if (pkgPathSpec.TryGetPath(out string path, baseUri))
        {
          compileReferences.Add(path);
        }
        else
        {
          // The error is placed on the entry's line at column 0, because entries carry no column.
          diagnostics.Add(
            new Diagnostic(
              "RCODE003",
              DiagnosticSeverity.Error,
              $"Error referencing assembly {pkgPathSpec.Id}. Assembly not loaded and location or provider is not specified",
              new CodeReference(uri, assemblyEntry.LineNumber, 0)));
        }
      }
    }

    // Falls back to the shared user NuGet environ whenever environ is not a NuGetEnviron.
    var nugetEnviron = environ as NuGetEnviron ?? NuGetEnvirons.User.Shared;

    foreach (var pkgSpecEntry in m_pkgSpecEntries.OfType<NuGetSpecEntry>())
    {
      foreach (var pkgSpecs in pkgSpecEntry.GetInspectedPackageSpecs(baseUri).ToArray())
      {
        // Only queries what is already installed and restores nothing, so a missing package gives
        // RCODE005; RestorePackages has to run first.
        var package = nugetEnviron.QueryPackage(pkgSpecs);

        if (package is not null)
        {
          foreach (var reference in package.GetLibrariesRecursively(nugetEnviron, TargetRuntime.Any))
          {
            compileReferences.Add(reference);
          }
        }
        else
        {
          diagnostics.Add(
            new Diagnostic(
              "RCODE005",
              DiagnosticSeverity.Error,
              $"Error referencing {pkgSpecs.Id}. Package not yet installed.",
              new CodeReference(uri, pkgSpecEntry.LineNumber, 0)));
        }
      }
    }

    if (diagnostics.Any())
    {
      references = null;
      diagnosis = new Diagnosis(diagnostics);
      return false;
    }

    references = compileReferences;
    diagnosis = null;
    return true;
  }


  /// <summary>
  /// One hasher serves all instances, and the lock below serializes its use because a HashAlgorithm
  /// keeps state between calls.
  /// </summary>
  private static readonly HashAlgorithm s_hasher = MD5.Create();

  public string Signature
  {
    get
    {
      // An empty set signs as the empty string, so all empty sets compare equal.
      if (m_pkgSpecEntries.Count == 0)
        return string.Empty;

      var text = new StringBuilder();

      // Entry signatures are joined in the set's enumeration order before hashing, and the MD5
      // digest is returned as Base64.
      foreach (var entry in m_pkgSpecEntries)
      {
        text.Append(entry.PackageSpecs.Signature);
      }

      byte[] hash;
      lock (s_hasher)
      {
        hash = s_hasher.ComputeHash(Encoding.UTF8.GetBytes(text.ToString()));
      }

      return Convert.ToBase64String(hash);
    }
  }

  /// <summary>
  /// Two sets are equal when their signatures match, whatever their entry objects are; both
  /// signatures are recomputed on each call.
  /// </summary>
  public bool Equals(PackageSpecEntrySet? other)
  {
    if (other is null)
      return false;

    return Signature.Equals(other.Signature);
  }

  public override bool Equals(object? obj)
  {
    return Equals(obj as PackageSpecEntrySet);
  }

  /// <summary>
  /// Hashing the same signature keeps GetHashCode consistent with Equals.
  /// </summary>
  public override int GetHashCode()
  {
    return Signature.GetHashCode();
  }

  IEnumerator IEnumerable.GetEnumerator()
  {
    return GetEnumerator();
  }

  public IEnumerator<PackageSpecEntry> GetEnumerator()
  {
    return m_pkgSpecEntries.GetEnumerator();
  }
}

/*
 * Represents one installed NuGet package version. Its folder and .nupkg path are derived from the
 * packages root, and its metadata is read from its .nuspec. Assembly lookups open the .nupkg
 * archive, choose the best target framework with fallbacks, and map archive entries to paths in
 * the extracted folder. The dependency list drives both NuGetEnviron's recursive install and
 * GetLibrariesRecursively, which walks installed dependencies through an environ.
 */
namespace Rhino.Runtime.Code.Environments;

using NuGet.Frameworks;
using NuGet.Packaging;
using NuGet.Packaging.Core;
using NuGet.Versioning;

using Rhino.Runtime.Code.Storage;

public class NuGetPackage: Package
{
  public NuGetVersion NuGetVersion { get; }

  private readonly string _name;
  private readonly string _path;
  private readonly string _nupkgPath;

  /// <summary>
  /// GetDependencies reports only dependencies with these ids and ignores every other dependency.
  /// </summary>
  private static readonly string[] s_includedDependencies = new[]
  {
    "FSharp.Core",
  };

  private NuGetPackage(string id, NuGetVersion version)
    : base(id, new NuGetPackageVersion(version))
  {
    NuGetVersion = version;
  }

  /// <summary>
  /// packagePath is the id folder. For id Foo.Bar and version 1.0, the package folder is
  /// &lt;root&gt;/foo.bar/1.0.0 and the archive is &lt;root&gt;/foo.bar/1.0.0/foo.bar.1.0.0.nupkg.
  /// </summary>
  public NuGetPackage(string packagePath, NuspecReader nuspecReader)
    : this(nuspecReader.GetId(), nuspecReader.GetVersion())
  {
    _name = Id.ToLower();
    _path = Path.Combine(packagePath, NuGetVersion.ToNormalizedString().ToLower()).ToNormPath();
    _nupkgPath = Path
      .Combine(_path, $"{_name}.{NuGetVersion.ToNormalizedString().ToLower()}.nupkg")
      .ToNormPath();

    Title = nuspecReader.GetTitle();
    Description = nuspecReader.GetDescription();
    Authors = nuspecReader.GetAuthors();
    License = nuspecReader.GetLicenseUrl();
    Copyright = nuspecReader.GetCopyright();
    Tags = nuspecReader.GetTags();
  }

  /// <summary>
  /// Reads the dependency groups of every target framework, so a dependency listed for several
  /// frameworks can be yielded more than once. Dependencies without a bound are dropped.
  /// </summary>
  public IEnumerable<NuGetPackageSpec> GetDependencies()
  {
    using var reader = new PackageArchiveReader(_nupkgPath);

    foreach (var depGroup in reader.GetPackageDependencies())
    {
      foreach (var package in depGroup.Packages)
      {
        if (s_includedDependencies.Contains(package.Id)
            && TryGetVersionSpec(package.VersionRange, out var packageVersionSpec))
          yield return new NuGetPackageSpec(package.Id, packageVersionSpec!);
      }
    }
  }

  public IEnumerable<string> GetLibrariesRecursively(
    NuGetEnviron environ,
    TargetRuntime runtime = TargetRuntime.Any)
  {
    var cache = new HashSet<string>();

    return GetLibrariesRecursively(environ, cache, runtime);
  }

  /// <summary>
  /// The archive reader is disposed on return, so the lazy result of the private overload is copied
  /// into a list first.
  /// </summary>
  public IEnumerable<string> GetLibraries(TargetRuntime runtime = TargetRuntime.Any)
  {
    using var reader = new PackageArchiveReader(_nupkgPath);

    return GetLibraries(reader, runtime).ToList();
  }

  public IEnumerable<string> GetFiles()
  {
    using var reader = new PackageArchiveReader(_nupkgPath);

    var files = reader.GetFiles().Select(p => Path.Combine(_path, p).ToNormPath());

    foreach (string file in files)
      yield return file;
  }

  /// <summary>
  /// Matches only entries whose directory equals subPath after both are resolved to full paths, so
  /// files in nested folders are not included.
  /// </summary>
  public IEnumerable<string> GetFiles(string subPath)
  {
    using var reader = new PackageArchiveReader(_nupkgPath);

    var fullPath = Path.GetFullPath(Path.Combine(_path, subPath));

    var files = reader.GetFiles().Where(
        p => Path.GetFullPath(Path.Combine(_path, Path.GetDirectoryName(p))) == fullPath)
      .Select(p => Path.Combine(_path, p).ToNormPath());

    foreach (var file in files)
      yield return file;
  }

  /// <summary>
  /// An upper bound wins over a lower one: [1.0, 2.0) becomes at most 2.0, and [1.0, ) becomes at
  /// least 1.0. Whether a bound is inclusive is not carried over.
  /// </summary>
  private bool TryGetVersionSpec(VersionRange versionRange, out PackageVersionSpec? packageVersionSpec)
  {
    packageVersionSpec = null;

    if (versionRange.HasUpperBound)
    {
      packageVersionSpec = new PackageVersionSpec(
        PackageSpec.GetCompareRuleString(PackageSpec.VersionCompareRule.OlderThanOrEqual)
        + versionRange.MaxVersion.ToString());

      return true;
    }
    else if (versionRange.HasLowerBound)
    {
      packageVersionSpec = new PackageVersionSpec(
        PackageSpec.GetCompareRuleString(PackageSpec.VersionCompareRule.NewerThanOrEqual)
        + versionRange.MinVersion.ToString());

      return true;
    }

    return false;
  }

  /// <summary>
  /// The shared set drops library paths already yielded anywhere in the walk. Dependencies not
  /// installed in the environ are skipped.
  /// </summary>
  private IEnumerable<string> GetLibrariesRecursively(
    NuGetEnviron environ,
    HashSet<string> cache,
    TargetRuntime runtime = TargetRuntime.Any)
  {
    using var reader = new PackageArchiveReader(_nupkgPath);

    foreach (var library in GetLibraries(reader, runtime))
    {
      if (!cache.Contains(library))
      {
        cache.Add(library);
        yield return library;
      }
    }

    foreach (var pkgSpec in GetDependencies())
    {
      var depPkg = environ.QueryPackage(pkgSpec);

      if (depPkg != null)
      {
        foreach (var library in depPkg.GetLibrariesRecursively(environ, cache, runtime))
          yield return library;
      }
    }
  }

  /// <summary>
  /// Tries frameworks in order: the requested runtime (the host runtime for Any), then
  /// .NETStandard, then .NETFramework only for a NETCoreApp request. It returns the first that
  /// gives any assembly. Framework names are the enum name with a leading dot, so NETStandard
  /// becomes .NETStandard.
  /// </summary>
  private IEnumerable<string> GetLibraries(
    PackageArchiveReader reader,
    TargetRuntime runtime = TargetRuntime.Any)
  {
    runtime = runtime == TargetRuntime.Any ? RhinoCode.TargetRuntime : runtime;

    string fwname = $".{runtime}";

    var searchFrameworks = reader.GetSupportedFrameworks()
      .Where(fw => fw.Framework == fwname);

    IEnumerable<string> libraries = GetFrameworkLibraries(reader, searchFrameworks);

    if (libraries.Any())
    {
      return libraries;
    }

    string netstandard = $".{TargetRuntime.NETStandard}";

    searchFrameworks = reader.GetSupportedFrameworks()
      .Where(fw => fw.Framework == netstandard);

    libraries = GetFrameworkLibraries(reader, searchFrameworks);

    if (libraries.Any())
    {
      return libraries;
    }

    if (TargetRuntime.NETCoreApp == runtime)
    {
      string netframework = $".{TargetRuntime.NETFramework}";

      searchFrameworks = reader.GetSupportedFrameworks()
        .Where(fw => fw.Framework == netframework);

      libraries = GetFrameworkLibraries(reader, searchFrameworks);

      if (libraries.Any())
      {
        return libraries;
      }
    }

    return Enumerable.Empty<string>();
  }

  private IEnumerable<string> GetFrameworkLibraries(
    PackageArchiveReader reader,
    IEnumerable<NuGetFramework> frameworks)
  {
    // Picks the highest version among the candidates, so net8.0 wins over net6.0. Only reference
    // items of that exact framework are returned, as full paths in the package folder.
    var framework = frameworks
      .OrderByDescending(fw => fw.Version).FirstOrDefault();

    if (framework != null)
    {
      return reader.GetReferenceItems()
        .Where(fw => fw.TargetFramework == framework)
        .SelectMany(li => li.Items)
        .Where(it => AssemblyPathSpec.IsAssemblyFile(it))
        .Select(x => Path.Combine(_path, x).ToNormPath());
    }

    return Enumerable.Empty<string>();
  }
}

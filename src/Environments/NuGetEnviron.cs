/*
 * Installs and looks up NuGet packages in a folder laid out like the NuGet global-packages folder,
 * by default .nuget/packages under the user profile. Lookups read .nuspec files from disk.
 * Installs first resolve the nuget.org v3 find-by-id and download resources once per process, then
 * pick a version that satisfies the spec, download it into the folder and install the dependencies
 * that NuGetPackage.GetDependencies yields. The async NuGet calls run on the thread pool and are
 * waited on synchronously, each under its own timeout. Unexpected errors are logged and rethrown
 * as EnvironException.
 */
namespace Rhino.Runtime.Code.Environments;

using System.IO.Compression;
using Rhino.Runtime.Code.Storage;

using NuGet.Common;
using NuGet.Configuration;
using NuGet.Frameworks;
using NuGet.Packaging;
using NuGet.Packaging.Core;
using NuGet.Packaging.Signing;
using NuGet.Protocol;
using NuGet.Protocol.Core.Types;
using NuGet.Versioning;

using System.Threading.Tasks;
using System.Threading;

public class NuGetEnviron : Environ<NuGetPackage>
{
  /// <summary>
  /// Timeout in seconds for resolving each feed resource, used as 10 * 1000 = 10000 ms.
  /// </summary>
  private const int RESOURCE_TIMEOUT_SECS = 10;
  /// <summary>
  /// Timeout in seconds for listing versions and for downloading one package, used as 30000 ms.
  /// </summary>
  private const int TIMEOUT_SECS = 30;

  private static readonly SourceRepository s_repository =
    Repository.Factory.GetCoreV3("https://api.nuget.org/v3/index.json");

  /// <summary>
  /// These feed resources are shared by every instance and filled by EnsureReadyResources. The
  /// version and download calls dereference them with ! and rely on that call coming first.
  /// </summary>
  private static FindPackageByIdResource? s_findPackageByIdResource = null;
  private static DownloadResource? s_downloadResource = null;

  /// <summary>
  /// Set only after both resources are resolved. If GetNuGetResources throws, this stays false and
  /// the next call tries again.
  /// </summary>
  private static bool s_isResourceReady = false;

  public static string NuGetGlobalPath { get; }
  public static string NuGetGlobalPackagesPath { get; }

  /// <summary>
  /// Creates the default folders up front, so QueryPackages on the default environ can list the
  /// packages folder before anything is installed.
  /// </summary>
  static NuGetEnviron()
  {
    NuGetGlobalPath = Path.Combine(RhinoCode.UserProfile, ".nuget");
    NuGetGlobalPackagesPath = Path.Combine(RhinoCode.UserProfile, ".nuget", "packages");

    if (!Directory.Exists(NuGetGlobalPath))
      Directory.CreateDirectory(NuGetGlobalPath);

    if (!Directory.Exists(NuGetGlobalPackagesPath))
      Directory.CreateDirectory(NuGetGlobalPackagesPath);
  }

  public string NuGetPackagesPath { get; }

  public NuGetEnviron()
    : this(NuGetGlobalPackagesPath, "global")
  {
  }

  public NuGetEnviron(string nugetPath, string id)
  {
    NuGetPackagesPath = nugetPath;

    Id = id;
  }

  public override string Id { get; }
  public override string Location => NuGetPackagesPath;

  public override event EnvironEventHandler<PackagesEventArgs>? PackagesAdded;
  public override event EnvironEventHandler<PackagesEventArgs>? PackagesRemoved;

  public override bool Contains(PackageSpec pkgSpec)
  {
    return QueryPackage(pkgSpec) != null;
  }

  /// <summary>
  /// Reads every .nuspec at any depth under &lt;root&gt;/&lt;id lowercased&gt; and tries versions
  /// from newest to oldest, so the highest matching installed version wins. For example, with 2.0.0
  /// and 1.5.0 installed and a spec allowing at most 1.9, 1.5.0 is returned. A missing id folder
  /// gives null.
  /// </summary>
  public override NuGetPackage? QueryPackage(PackageSpec pkgSpec)
  {
    var pkgPath = GetPackagePath(this, pkgSpec);
    var nugetSpec = new NuGetPackageSpec(pkgSpec);

    if (Directory.Exists(pkgPath))
    {
      var nugetPkgs = QueryPackagesInPath(pkgPath)
        .OrderByDescending(p => p.Version);

      foreach (var nugetPkg in nugetPkgs)
      {
        if (nugetSpec.Matches(nugetPkg))
          return nugetPkg;
      }
    }

    return null;
  }

  /// <summary>
  /// Treats each subfolder of the packages root as one package id and gathers every version found
  /// in it into a fully built list.
  /// </summary>
  public override IEnumerable<NuGetPackage> QueryPackages()
  {
    var nugetPkgs = new List<NuGetPackage>();

    foreach (var pkgPath in Directory.GetDirectories(NuGetPackagesPath))
    {
      foreach (var nugetPkg in QueryPackagesInPath(pkgPath))
        nugetPkgs.Add(nugetPkg);
    }

    return nugetPkgs;
  }

  /// <summary>
  /// An EnvironException from the install passes through unchanged. Any other exception is logged
  /// and wrapped, so callers only need to catch EnvironException.
  /// </summary>
  public override NuGetPackage AddPackage(PackageSpec pkgSpec)
  {
    try
    {
      var nugetPkg = InstallFromSpec(this, new NuGetPackageSpec(pkgSpec));

      PackagesAdded?.Invoke(this, new PackagesEventArgs(nugetPkg));

      return nugetPkg;
    }
    catch (EnvironException)
    {
      throw;
    }
    catch (Exception ex)
    {
      var msg = $"Failed to install NuGet package \"{pkgSpec}\"";
      RhinoCode.Logger.Error($"{msg} | {ex}");
      throw new EnvironException(msg, ex);
    }
  }

  /// <summary>
  /// Works like the overload above, but reports a download start to progress for each package
  /// installed, dependencies included.
  /// </summary>
  public override NuGetPackage AddPackage(
    PackageSpec pkgSpec,
    IProgress<ProgressReport> progress)
  {
    try
    {
      var nugetPkg = InstallFromSpec(this, new NuGetPackageSpec(pkgSpec), progress);

      PackagesAdded?.Invoke(this, new PackagesEventArgs(nugetPkg));

      return nugetPkg;
    }
    catch (EnvironException)
    {
      throw;
    }
    catch (Exception ex)
    {
      var msg = $"Failed to install NuGet package \"{pkgSpec}\"";
      RhinoCode.Logger.Error($"{msg} | {ex}");
      throw new EnvironException(msg, ex);
    }
  }

  /// <summary>
  /// PackagesRemoved is raised with an empty package list, and then NotSupportedException is
  /// thrown, so no package is removed.
  /// </summary>
  public override NuGetPackage RemovePackage(PackageSpec pkgSpec)
  {
    PackagesRemoved?.Invoke(this, new PackagesEventArgs(Array.Empty<IPackage>()));

    throw new NotSupportedException($"Removing NuGet package \"{pkgSpec}\" is not supported");
  }

  public override NuGetPackage RemovePackage(
    PackageSpec pkgSpec,
    IProgress<ProgressReport> progress)
  {
    return RemovePackage(pkgSpec);
  }

  /// <summary>
  /// Installs a local .nupkg file instead of resolving one from the feed. Errors are handled as in
  /// the spec-based overloads.
  /// </summary>
  public NuGetPackage AddPackage(string nupkgFilePath)
  {
    try
    {
      var nugetPkg = InstallFromPath(this, nupkgFilePath);

      PackagesAdded?.Invoke(this, new PackagesEventArgs(nugetPkg));

      return nugetPkg;
    }
    catch (EnvironException)
    {
      throw;
    }
    catch (Exception ex)
    {
      var msg = $"Failed to install NuGet package \"{nupkgFilePath}\"";
      RhinoCode.Logger.Error($"{msg} | {ex}");
      throw new EnvironException(msg, ex);
    }
  }

  /// <summary>
  /// Resolves the feed resources first, because the static overload uses the find-by-id resource
  /// without a null check.
  /// </summary>
  public IEnumerable<NuGetVersion> GetPackageVersions(PackageSpec pkgSpec)
  {
    EnsureReadyResources();

    try
    {
      return GetPackageVersions(new NuGetPackageSpec(pkgSpec));
    }
    catch (EnvironException)
    {
      throw;
    }
    catch (Exception ex)
    {
      var msg = $"Failed to install NuGet package \"{pkgSpec}\"";
      RhinoCode.Logger.Error($"{msg} | {ex}");
      throw new EnvironException(msg, ex);
    }
  }

  /// <summary>
  /// Each resource gets its own 10 s cancellation source. A failure is logged with its details, and
  /// the EnvironException thrown carries only the message.
  /// </summary>
  static void GetNuGetResources()
  {
    int timeout = RESOURCE_TIMEOUT_SECS * 1000;

    try
    {
      using (var cancellationTokenSource = new CancellationTokenSource(timeout))
      {
        s_findPackageByIdResource = s_repository
          .GetResource<FindPackageByIdResource>(cancellationTokenSource.Token);
      }
    }
    catch (Exception ex)
    {
      var msg = $"Error getting NuGet \"FindPackageByIdResource\" resource";
      RhinoCode.Logger.Error($"{msg} | {ex}");
      throw new EnvironException(msg);
    }

    try
    {
      using (var cancellationTokenSource = new CancellationTokenSource(timeout))
      {
        s_downloadResource = s_repository
          .GetResource<DownloadResource>(cancellationTokenSource.Token);
      }
    }
    catch (Exception ex)
    {
      var msg = $"Error getting NuGet \"DownloadResource\" resource";
      RhinoCode.Logger.Error($"{msg} | {ex}");
      throw new EnvironException(msg);
    }
  }

  /// <summary>
  /// Blocks the caller until both resources are resolved. Task.Run moves GetNuGetResources onto the
  /// thread pool before the wait.
  /// </summary>
  static void EnsureReadyResources()
  {
    if (s_isResourceReady)
      return;

    Task.Run(() => GetNuGetResources()).GetAwaiter().GetResult();

    s_isResourceReady = true;
  }

  /// <summary>
  /// packagePath is the id folder. Every .nuspec below it yields one package, and the package's
  /// constructor appends the version folder itself.
  /// </summary>
  static IEnumerable<NuGetPackage> QueryPackagesInPath(string packagePath)
  {
    foreach (var nuspecFile in Directory.GetFiles(packagePath, "*.nuspec", SearchOption.AllDirectories))
    {
      yield return new NuGetPackage(packagePath, new NuspecReader(nuspecFile));
    }
  }

  /// <summary>
  /// Asks the feed for every published version of the id. It keeps only versions whose prerelease
  /// flag equals that of the spec's identity, then only those the spec matches. A spec without a
  /// version gets identity version 0, which is stable, so only stable versions are offered. A spec
  /// such as 2.0.0-beta offers only prereleases.
  /// </summary>
  static IEnumerable<NuGetVersion> GetPackageVersions(NuGetPackageSpec nugetSpec)
  {
    int timeout = TIMEOUT_SECS * 1000;

    using (var cts = new CancellationTokenSource(timeout))
    {
      var versions = Task.Run(() =>
          s_findPackageByIdResource!.GetAllVersionsAsync(
            nugetSpec.NuGetPackageId.Id,
            new SourceCacheContext(),
            NullLogger.Instance,
            cts.Token)
        )
        .GetAwaiter()
        .GetResult()
        .Where(v => v.IsPrerelease == nugetSpec.NuGetPackageId.Version.IsPrerelease)
        .Where(v => nugetSpec.Matches(new NuGetPackageVersion(v)));

      return versions;
    }
  }

  static NuGetPackage InstallFromSpec(
    NuGetEnviron environ,
    NuGetPackageSpec nugetSpec,
    IProgress<ProgressReport>? progress = null)
  {
    // The cache lives for one top-level install and maps each spec already installed to its
    // package, so a dependency reached twice in the tree is downloaded once.
    var globalPkgCache = new Dictionary<NuGetPackageSpec, NuGetPackage>();

    return InstallFromSpec(environ, globalPkgCache, nugetSpec, progress);
  }

  static NuGetPackage InstallFromSpec(
    NuGetEnviron environ,
    Dictionary<NuGetPackageSpec, NuGetPackage> cache,
    NuGetPackageSpec nugetSpec,
    IProgress<ProgressReport>? progress = null)
  {
    if (cache.ContainsKey(nugetSpec))
    {
      return cache[nugetSpec];
    }

    EnsureReadyResources();

    var pkgId = nugetSpec.NuGetPackageId;

    // Takes the last version in the order the feed returned them. No match means the spec cannot
    // be installed.
    var nugetVersion = GetPackageVersions(nugetSpec).LastOrDefault();

    if (nugetVersion != null)
    {
      // From here pkgId names one concrete version rather than the spec's own identity, which may
      // be 0 or partial.
      pkgId = new PackageIdentity(pkgId.Id, nugetVersion);
    }
    else
    {
      throw new EnvironException($"Can not find package \"{nugetSpec}\"");
    }

    try
    {
      if (progress != null)
      {
        var msg = $"Downloading {nugetSpec}";
        progress.Report(new ProgressReport(0.0f, msg, false));
      }

      int timeout = TIMEOUT_SECS * 1000;

      using (var memoryStream = new MemoryStream())
      {
        using (var cts = new CancellationTokenSource(timeout))
        {
          // DirectDownload is off and the environ's folder is passed as the global packages
          // folder, so NuGet stores the package in that folder's id/version layout, which
          // QueryPackage later reads.
          using var pkgDownload = Task.Run(async () =>
              await s_downloadResource!.GetDownloadResourceResultAsync(
                  pkgId,
                  new PackageDownloadContext(new SourceCacheContext { DirectDownload = false }),
                  environ.NuGetPackagesPath,
                  NullLogger.Instance,
                  cts.Token)
            )
            .GetAwaiter()
            .GetResult();

          // The path given is <root>/<id lowercased>, and NuGetPackage appends the version folder.
          var nugetPkg = new NuGetPackage(
            GetPackagePath(environ, nugetSpec),
            new NuspecReader(pkgDownload.PackageReader.GetNuspecFile())
          );

          // Dependencies are installed depth first, before this package is cached. A failing
          // dependency makes this install fail too.
          foreach (var pkgSpec in nugetPkg.GetDependencies())
          {
            InstallFromSpec(environ, cache, pkgSpec, progress);
          }

          cache[nugetSpec] = nugetPkg;

          return nugetPkg;
        }
      }
    }
    catch (Exception ex)
    {
      // Any failure in the try block, including an EnvironException from a dependency, is wrapped
      // again with this package's spec.
      RhinoCode.Logger.Error($"nuget install error | {ex}");
      throw new EnvironException($"Error installing nuget package {nugetSpec}", ex);
    }
  }

  /// <summary>
  /// Reads the identity from the archive itself and extracts the archive into the environ's folder
  /// in the version-folder layout. It then builds the package from the extracted .nuspec.
  /// </summary>
  static NuGetPackage InstallFromPath(NuGetEnviron environ, string nupkgFilePath)
  {
    PackageIdentity pkgId;
    VersionFolderPathResolver pathResolver;
    PackageExtractionContext extractCtx;

    using (var reader = new PackageArchiveReader(nupkgFilePath))
    {
      pkgId = reader.GetIdentity();
      pathResolver = new VersionFolderPathResolver(environ.NuGetPackagesPath);
      extractCtx = new PackageExtractionContext(
          PackageSaveMode.Defaultv3,
          XmlDocFileSaveMode.Skip,
          ClientPolicyContext.GetClientPolicy(NullSettings.Instance, NullLogger.Instance),
          NullLogger.Instance);

      using (var cancellation = new CancellationTokenSource())
      {
         Task.Run(async () =>
             await PackageExtractor.InstallFromSourceAsync(
                 pkgId,
                 new NuGet.Protocol.LocalPackageArchiveDownloader(nupkgFilePath, nupkgFilePath, pkgId, NullLogger.Instance),
                 pathResolver,
                 extractCtx,
                 cancellation.Token)
           )
         .GetAwaiter()
         .GetResult();
      }

      // GetPackagePath returns <root>/<id>/<version>. GetDirectoryName trims this back to the id
      // folder that NuGetPackage expects, so <root>/foo.bar/1.0.0 becomes <root>/foo.bar.
      var pkgPath = GetPackagePath(environ, pkgId);
      var nuspecFile = pathResolver.GetManifestFilePath(pkgId.Id, pkgId.Version);

      return new NuGetPackage(Path.GetDirectoryName(pkgPath), new NuspecReader(nuspecFile));
    }
  }

  private static string GetPackagePath(NuGetEnviron environ, PackageIdentity pkgId)
  {
    // The id is lowercased to match the folder names; the version uses its normalized form, so 1.0
    // becomes 1.0.0.
    var ver = pkgId.Version.ToNormalizedString();
    return Path.Combine(environ.NuGetPackagesPath, pkgId.Id.ToLower(), ver);
  }

  private static string GetPackagePath(NuGetEnviron environ, PackageSpec pkgSpec)
  {
    return Path.Combine(environ.NuGetPackagesPath, pkgSpec.Id.ToLower());
  }
}

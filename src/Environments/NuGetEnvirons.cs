/*
 * Exposes one shared NuGet environ over the user's global packages folder and adds helpers built
 * on it. The helpers list .NET Framework reference assemblies from the matching
 * reference-assemblies package, resolve a package's libraries for a runtime and list feed
 * versions. Requests to create an environ return that same shared instance.
 */
namespace Rhino.Runtime.Code.Environments;

using Rhino.Runtime.Code;

using NuGet.Versioning;
using System.Text.RegularExpressions;

public class NuGetEnvirons : Environs<NuGetEnviron, NuGetPackage>
{
  public static NuGetEnvirons User { get; } = new NuGetEnvirons();

  public override string Id => "NuGet";

  public override NuGetEnviron Shared { get; } = new NuGetEnviron();

  /// <summary>
  /// Assembly paths matching any of these patterns are left out of the reference-assembly lists.
  /// </summary>
  private static readonly Regex[] s_skipAssemblies = new[] {
    new Regex(@"System\.EnterpriseServices"),
  };

  /// <summary>
  /// Runs lazily: the package is queried, or installed when addMissingPackage is set, only once the
  /// caller starts enumerating. For 4 and 8 it reads
  /// Microsoft.NETFramework.ReferenceAssemblies.net48. It yields the assemblies directly in
  /// build/.NETFramework/v4.8 and then those in its Facades subfolder, which is queried separately
  /// because GetFiles does not descend into subfolders.
  /// </summary>
  public static IEnumerable<string> GetNETFrameworkReferenceAssemblies(
    int major, int minor, bool addMissingPackage = false)
  {
    var pkgSpec = GetRefAssembliesSpec(major, minor);

    var nugetPkg = addMissingPackage ? User.AddPackage(pkgSpec) : User.QueryPackage(pkgSpec);

    if (nugetPkg == null)
      yield break;

    var fwPath = Path.Combine("build", ".NETFramework", $"v{major}.{minor}");

    var pkgFiles = nugetPkg.GetFiles(fwPath)
      .Where(
        p => AssemblyPathSpec.IsAssemblyFile(p)
          && !s_skipAssemblies.Any(s => s.IsMatch(p)));

    foreach (var file in pkgFiles)
      yield return file;

    var fwFacadesPkgFiles = nugetPkg.GetFiles(Path.Combine(fwPath, "Facades"))
      .Where(
        p => AssemblyPathSpec.IsAssemblyFile(p)
          && !s_skipAssemblies.Any(s => s.IsMatch(p)));

    foreach (var file in fwFacadesPkgFiles)
      yield return file;
  }

  public IEnumerable<NuGetVersion> GetPackageVersions(PackageSpec pkgSpec)
  {
    return Shared.GetPackageVersions(pkgSpec);
  }

  public NuGetPackage AddPackage(string nupkgFilePath)
  {
    return Shared.AddPackage(nupkgFilePath);
  }

  /// <summary>
  /// Installs the package if needed and returns its libraries for the runtime, with Any meaning the
  /// host's runtime. Install errors are logged as a warning and give an empty list.
  /// </summary>
  public static IEnumerable<string> GetPackageLibraries(
    PackageSpec pkgSpec,
    TargetRuntime targetRuntime = TargetRuntime.Any)
  {
    var libraries = new List<string>();

    targetRuntime = targetRuntime == TargetRuntime.Any ? RhinoCode.TargetRuntime : targetRuntime;

    try
    {
      var nugetPkg = User.AddPackage(pkgSpec);

      if (nugetPkg != null)
      {
        foreach (var f in nugetPkg.GetLibraries(targetRuntime))
          libraries.Add(f);
      }
    }
    catch (Exception ex)
    {
      RhinoCode.Logger.Warn($"Error installing {pkgSpec} libraries | {ex.Message}");
    }

    return libraries;
  }

  public static bool HasReferenceAssemblies(int major, int minor)
  {
    return User.Contains(GetRefAssembliesSpec(major, minor));
  }

  private static PackageSpec GetRefAssembliesSpec(int major, int minor)
  {
    var pkgSpecStr = $"Microsoft.NETFramework.ReferenceAssemblies.net{major}{minor}";
    return new PackageSpec(pkgSpecStr);
  }

  /// <summary>
  /// Every id and location maps to the one shared environ.
  /// </summary>
  public override NuGetEnviron CreateEnviron(string id)
  {
    return Shared;
  }

  public override NuGetEnviron CreateEnviron(string id, string location)
  {
    return Shared;
  }

  public override bool DeleteEnviron(NuGetEnviron environ)
  {
    return true;
  }

  public override IEnumerable<PackageSpec> QueryPackageSpecs(string text)
  {
    return PackageSpecifierByText.QueryNuGetSpecs(text);
  }
}

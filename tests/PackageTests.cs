/*
 * Tests how package lines in code text become package spec entries, how those entries are restored
 * and resolved into compile references, and how a NuGet environ installs a package.
 * PackageSpecifierByText reads #r-style lines into NuGet or assembly entries, each with a line
 * number and a normalized spec text. TryRestorePackages installs what the lines name, and
 * TryResolveReferences then maps the entries to assembly files or to diagnostics. Several tests
 * reach the feed and the shared user environ. The local package test builds its own .nupkg with
 * the C# compiler API and deletes its temp folder afterward.
 */
using System.IO.Compression;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Rhino.Runtime.Code.Environments;
using Xunit;

namespace Rhino.Runtime.Code.Tests.Packages;

// Package lines, restore and the NuGet environ (jobs 8 and 9). Restores go to the NuGet feed the code names,
// into the global packages folder the code fixes; the local .nupkg goes into an environ in a temp folder.
[Collection("host")]
public class PackageTests
{
  // a small real package without dependencies; 1.2.0 is the only version the feed serves
  const string FeedPackage = "Crc32.NET";
  const string Header = "#! rhinocode.builtin.text\n";

  public PackageTests() => Host.Start();

  /// <summary>
  /// Keeps only the package set from the specifier's result.
  /// </summary>
  static PackageSpecEntrySet Specify(Code code) => new PackageSpecifierByText().Specify(code).Packages;

  [Fact]
  public void PackageLinesParseIntoEntries()
  {
    var code = RhinoCode.CreateCode(Header
      + "#r \"nuget: First, 1.2.3\"\n"
      + "// r \"nuget: Second>=1.2\"\n"
      + "# r nuget \"Third==1.0\"\n"
      + "#r \"libs/Fourth.dll\"\n"
      + "not a package line\n");

    var entries = Specify(code).OrderBy(e => e.LineNumber).ToArray();

    // The last line is not a package line, so five lines after the header give four entries.
    Assert.Equal(new[] { 2, 3, 4, 5 }, entries.Select(e => e.LineNumber));
    var specs = entries.Select(e => Assert.Single(e.PackageSpecs)).ToArray();

    Assert.IsType<NuGetSpecEntry>(entries[0]);
    // A comma between id and version means an exact version, and SpecText is rewritten into the ==
    // form.
    Assert.Equal(("First", PackageSpec.VersionCompareRule.Exact, "1.2.3"), (specs[0].Id, specs[0].CompareRule, specs[0].Version.ToString()));
    Assert.Equal("#r \"nuget: First==1.2.3\"", entries[0].SpecText);
    Assert.IsType<NuGetSpecEntry>(entries[1]);
    // Lines written as // r or # r are read too, and >= gives NewerThanOrEqual.
    Assert.Equal(("Second", PackageSpec.VersionCompareRule.NewerThanOrEqual, "1.2"), (specs[1].Id, specs[1].CompareRule, specs[1].Version.ToString()));
    Assert.IsType<NuGetSpecEntry>(entries[2]);
    Assert.Equal(("Third", PackageSpec.VersionCompareRule.Exact, "1.0"), (specs[2].Id, specs[2].CompareRule, specs[2].Version.ToString()));
    Assert.IsType<AssemblySpecEntry>(entries[3]);
    var assembly = Assert.IsType<AssemblyPathSpec>(specs[3]);
    // A #r line without nuget: names an assembly path, and its id is the file name without its
    // extension.
    Assert.Equal(("Fourth", "libs/Fourth.dll"), (assembly.Id, assembly.Location));
  }

  [Fact]
  public void NewPackageEntriesStartAfterTheHeaderComments()
  {
    var code = RhinoCode.CreateCode(Header + "// about this code\nbody\n// a later comment\n");

    var entry = Assert.Single(new PackageSpecifierByText().GetPackageSpecEntries(code, new[] { new PackageSpec("First==1.0") }));

    Assert.Equal(3, entry.LineNumber);
    Assert.Equal("#r \"nuget: First==1.0\"", entry.SpecText);
  }

  [Fact]
  public void MalformedPackageLineIsRefused()
  {
    var code = RhinoCode.CreateCode(Header + "#r \"nuget: First=>1.0\"\n");

    // => is not a compare rule, so reading the specs throws ArgumentException, while restore
    // reports false instead of throwing.
    Assert.Throws<ArgumentException>(() => Specify(code));
    Assert.False(RhinoCode.TryRestorePackages(code));
  }

  [Fact]
  public void VersionSpecsMatchByRule()
  {
    // Under ==, 2.1 matches 2.1.3 but not 2.2.0, so the shorter version acts as a prefix here.
    Assert.True(new PackageSpec("P==2.1").Matches(new PackageSpec("P==2.1.3")));
    Assert.False(new PackageSpec("P==2.1").Matches(new PackageSpec("P==2.2.0")));
    // Version parts compare as numbers, so 1.10.0 is newer than 1.2.
    Assert.True(new PackageSpec("P>=1.2").Matches(new PackageSpec("P==1.10.0")));
    Assert.False(new PackageSpec("P>=1.2").Matches(new PackageSpec("P==1.1.9")));
    Assert.False(new PackageSpec("P>1.2.3").Matches(new PackageSpec("P==1.2.3")));
    Assert.True(new PackageSpec("P<2").Matches(new PackageSpec("P==1.9")));
    Assert.False(new PackageSpec("P<2").Matches(new PackageSpec("P==2.0")));
    Assert.False(new PackageSpec("P==1.0").Matches(new PackageSpec("Q==1.0")));
    // 1.0.0-beta is older than 1.0.0, so the > rule admits the release.
    Assert.True(new PackageSpec("P>1.0.0-beta").Matches(new PackageSpec("P==1.0.0")));
    Assert.Equal("1.0.0-beta.1", new PackageVersionSpec("1.0.0-beta.1").ToString());
  }

  [Fact]
  public void RestoreInstallsPackageAndResolvesItsAssemblies()
  {
    var code = RhinoCode.CreateCode(Header + $"#r \"nuget: {FeedPackage}, 1.2.0\"\n");
    IEnumerable<IPackage> restored = null;
    code.PackagesRestored += (_, e) => restored = e.Packages;

    Assert.True(RhinoCode.TryRestorePackages(code));

    // The restore installs into the shared user environ, where the package can be found by an
    // exact spec.
    var installed = NuGetEnvirons.User.Shared.QueryPackage(new PackageSpec($"{FeedPackage}==1.2.0"));
    Assert.NotNull(installed);
    Assert.Equal("1.2.0", installed.Version.ToString());
    Assert.Equal(installed.Id, Assert.Single(restored).Id);

    Assert.True(Specify(code).TryResolveReferences(code, out var references, out var diagnosis));
    Assert.Null(diagnosis);
    var reference = Assert.Single(references);
    // The single reference is the package's netstandard2.0 assembly, which exists on disk and
    // loads.
    Assert.EndsWith("lib/netstandard2.0/Crc32.NET.dll", reference.Path);
    Assert.True(reference.PathExists);
    Assert.True(reference.TryLoad(out var assembly));
    Assert.Equal(FeedPackage, assembly.GetName().Name);
  }

  [Theory]
  [InlineData(FeedPackage + ">=2.0")]
  [InlineData("No.Such.Package.Of.Packages.Tests, 1.0.0")]
  public void RestoreOfPackageTheFeedLacksFails(string spec)
  {
    var code = RhinoCode.CreateCode(Header + $"#r \"nuget: {spec}\"\n");

    Assert.False(RhinoCode.TryRestorePackages(code));

    Assert.False(Specify(code).TryResolveReferences(code, out _, out var diagnosis));
    var diagnostic = Assert.Single(diagnosis);
    // The message names only the id: splitting at ',' or '>' cuts off the version part, so the
    // first case gives the feed package id.
    Assert.Equal(("RCODE005", $"Error referencing {spec.Split(',', '>')[0]}. Package not yet installed."), (diagnostic.Id, diagnostic.Message));
  }

  [Fact]
  public void AssemblyLineResolvesOnlyWhenItsFileExists()
  {
    // The runtime's own assembly is a file that surely exists, to set against the missing one.
    var library = typeof(RhinoCode).Assembly.Location;
    var found = RhinoCode.CreateCode(Header + $"#r \"{library}\"\n");
    var missing = RhinoCode.CreateCode(Header + "#r \"missing-of-packages-tests.dll\"\n");

    Assert.True(RhinoCode.TryRestorePackages(found));
    Assert.True(Specify(found).TryResolveReferences(found, out var references, out _));
    Assert.Equal(library, Assert.Single(references).Path);

    Assert.False(Specify(missing).TryResolveReferences(missing, out references, out var diagnosis));
    Assert.Null(references);
    var diagnostic = Assert.Single(diagnosis);
    Assert.Equal(("RCODE003", 2), (diagnostic.Id, diagnostic.Reference.Position.LineNumber));
  }

  [Fact]
  public void FeedVersionsMeetTheSpec()
  {
    // The asserts check that a version at the bound and one beyond it are given, and that an older
    // one is not.
    var versions = NuGetEnvirons.User.GetPackageVersions(new PackageSpec("Humanizer.Core>=2.14")).Select(v => v.ToNormalizedString()).ToArray();

    Assert.Contains("2.14.1", versions);
    Assert.Contains("3.0.10", versions);
    Assert.DoesNotContain("2.8.26", versions);
  }

  [Fact]
  public void LocalNupkgIsInstalledAndListed()
  {
    // A fresh GUID folder keeps runs apart, and finally removes it with everything inside even
    // when an assert fails.
    var root = Path.Combine(Path.GetTempPath(), "packages-tests-" + Guid.NewGuid().ToString("N"));
    Directory.CreateDirectory(root);
    try
    {
      var nupkg = BuildNupkg(root, "Packages.Tests.Local", "1.0");
      var environ = new NuGetEnviron(Path.Combine(root, "packages"), "packages-tests");

      var package = environ.AddPackage(nupkg);

      // The nuspec's version 1.0 is reported as 1.0.0.
      Assert.Equal(("Packages.Tests.Local", "1.0.0"), (package.Id, package.Version.ToString()));
      var listed = Assert.Single(environ.QueryPackages());
      Assert.Equal(package.Id, listed.Id);
      Assert.NotNull(environ.QueryPackage(new PackageSpec("Packages.Tests.Local==1.0")));
      var library = Assert.Single(package.GetLibraries());
      Assert.True(File.Exists(library), library);
    }
    finally
    {
      Directory.Delete(root, true);
    }
  }

  [Fact]
  public void NETFrameworkReferenceAssembliesAreGiven()
  {
    // Major 4 and minor 8 select the .NET Framework 4.8 reference set, which must include the
    // facade netstandard.dll.
    var files = NuGetEnvirons.GetNETFrameworkReferenceAssemblies(4, 8, addMissingPackage: true).ToArray();

    Assert.Contains(files, f => Path.GetFileName(f) == "mscorlib.dll" && File.Exists(f));
    Assert.Contains(files, f => f.EndsWith("Facades/netstandard.dll") && File.Exists(f));
    Assert.DoesNotContain(files, f => f.Contains("System.EnterpriseServices"));
  }

  // a package as a caller would hand it in: a nuspec in the archive's case and one small assembly
  static string BuildNupkg(string folder, string id, string version)
  {
    // Compiles a one-class library in memory against the core library only, so the package has a
    // real assembly to list.
    var compilation = CSharpCompilation.Create(id,
      new[] { CSharpSyntaxTree.ParseText("public static class Local { public static int One => 1; }") },
      new[] { MetadataReference.CreateFromFile(typeof(object).Assembly.Location) },
      new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));

    var path = Path.Combine(folder, $"{id}.{version}.nupkg");
    using (var archive = ZipFile.Open(path, ZipArchiveMode.Create))
    {
      // The nuspec sits at the archive root under the package id; its id and version come from the
      // arguments.
      using (var nuspec = new StreamWriter(archive.CreateEntry($"{id}.nuspec").Open()))
        nuspec.Write($"""
          <?xml version="1.0" encoding="utf-8"?>
          <package xmlns="http://schemas.microsoft.com/packaging/2013/05/nuspec.xsd">
            <metadata>
              <id>{id}</id>
              <version>{version}</version>
              <authors>tests</authors>
              <description>a local package of the package tests</description>
            </metadata>
          </package>
          """);
      using var image = new MemoryStream();
      // Emit must succeed, or the archive would hold no valid assembly.
      Assert.True(compilation.Emit(image).Success);
      // The assembly goes under lib/netstandard2.0, where the environ lists it as the package's
      // one library.
      using (var dll = archive.CreateEntry($"lib/netstandard2.0/{id}.dll").Open())
        dll.Write(image.ToArray());
    }
    return path;
  }
}

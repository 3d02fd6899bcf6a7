/*
 * Checks how the platform registry resolves platforms by id pattern and version, and that it
 * refuses a second platform type under an id already taken. It also checks how language specs
 * parse a taxon and version and match one another. OtherPlatform forwards its id and catalogs to a
 * wrapped TestPlatform, so it claims the same id as a different type.
 */
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Registry;
using Xunit;

namespace Rhino.Runtime.Code.Tests.Hosting;

[Collection("host")]
public class RegistryTests
{
  public RegistryTests() => Host.Start();

  // a platform of another type, to clash with a registered id
  sealed class OtherPlatform : Rhino.Runtime.Code.Platform.Platform
  {
    readonly TestPlatform _inner;
    public OtherPlatform(TestPlatform inner) => _inner = inner;
    public override PlatformIdentity Id => _inner.Id;
    public override IPlatformDocument ActiveDocument => null;
    public override IEnumerable<CompileReference> References => _inner.References;
    public override IEnumerable<IStorageExtensionFilter> ReferenceFilters => _inner.ReferenceFilters;
    public override IEnumerable<EditorLibrary> EditorLibraries => _inner.EditorLibraries;
    public override IEnumerable<IParamValueConverter> Converters => _inner.Converters;
    public override IEnumerable<CompileGuard> GetCompileGuards(BuildKind buildKind) => _inner.GetCompileGuards(buildKind);
    public override bool TryGetAssemblyPath(string name, out string path) => _inner.TryGetAssemblyPath(name, out path);
    public override void Write(string text) { }
    public override void WriteError(string text) { }
    public override void Pause(PauseContext context) { }
    public override void Resume() { }
    public override IDebugControls CreateDebugControls() => null;
  }

  /// <summary>
  /// Static, so every test registers the very same instances and the queries can be checked by
  /// reference.
  /// </summary>
  static readonly TestPlatform s_v1 = new TestPlatform("registry", new Version(1, 2, 3));
  static readonly TestPlatform s_v2 = new TestPlatform("registry", new Version(2, 0, 1));

  [Fact]
  public void RegisterAndQueryBySpecAndVersion()
  {
    RhinoCode.Platforms.Register(s_v1);
    RhinoCode.Platforms.Register(s_v2);

    // With no version the highest wins (2.0.1 over 1.2.3); "1" narrows the query to 1.x.
    Assert.Same(s_v2, RhinoCode.Platforms.QueryLatest(new PlatformSpec("tests.hosting.registry")));
    Assert.Same(s_v1, RhinoCode.Platforms.QueryLatest(new PlatformSpec("tests.hosting.registry", "1")));
    // '*' stands for the first id segment, and "1.2" matches 1.2.3 only.
    Assert.Same(s_v1, Assert.Single(RhinoCode.Platforms.WherePasses(new PlatformSpec("*.hosting.registry", "1.2"))));
    // The "@" form carries the version inside the text; "2.0" matches only 2.0.1.
    Assert.True(PlatformSpec.TryParse("tests.hosting.registry@2.0", out var spec));
    Assert.Same(s_v2, Assert.Single(RhinoCode.Platforms.WherePasses(spec)));
    // No registered version satisfies "3".
    Assert.Empty(RhinoCode.Platforms.WherePasses(new PlatformSpec("tests.hosting.registry", "3")));
  }

  [Fact]
  public void SameIdOfAnotherTypeIsRefused()
  {
    RhinoCode.Platforms.Register(s_v1);

    // Another TestPlatform with the same id and version is accepted without an exception.
    RhinoCode.Platforms.Register(new TestPlatform("registry", new Version(1, 2, 3)));
    // A different type under the same id is refused: Register throws, TryRegister returns false.
    Assert.Throws<AlreadyRegisteredException>(() => RhinoCode.Platforms.Register(new OtherPlatform(s_v1)));
    Assert.False(RhinoCode.Platforms.TryRegister(new OtherPlatform(s_v1)));
    // After the refusals, the version 1 query still returns s_v1.
    Assert.Same(s_v1, RhinoCode.Platforms.QueryLatest(new PlatformSpec("tests.hosting.registry", "1")));
  }

  [Fact]
  public void LanguageSpecParsesTaxonAndVersion()
  {
    // The first taxon segment is the developer and the last is the family; a version without a
    // patch reports Patch as -1.
    Assert.True(LanguageSpec.TryParse("tests.registry.spec@1.2", out var spec));
    Assert.Equal("tests.registry.spec", spec.Taxon.Id);
    Assert.Equal("tests", spec.Taxon.Developer);
    Assert.Equal("spec", spec.Taxon.Family);
    Assert.Equal(1, spec.Version.Major);
    Assert.Equal(2, spec.Version.Minor);
    Assert.Equal(-1, spec.Version.Patch);

    // Leaving out "@version" gives SpecVersion.Any.
    Assert.True(LanguageSpec.TryParse("tests.registry.spec", out var any));
    Assert.Equal(RegistryVersionedSpec.SpecVersion.Any, any.Version);

    // 1.2 matches 1.2.7 but not 1.3, and Any matches any version.
    Assert.True(spec.Matches(new LanguageSpec("tests.registry.spec", "1.2.7")));
    Assert.False(spec.Matches(new LanguageSpec("tests.registry.spec", "1.3")));
    Assert.True(any.Matches(spec));
  }

  [Fact]
  public void SpecWithBadVersionOrTaxonIsRefused()
  {
    // Each of these is refused: TryParse returns false, and the constructor throws
    // RegistryException for a non-numeric part, a wildcard inside a version, or a four-segment
    // taxon.
    Assert.False(LanguageSpec.TryParse("tests.registry.spec@1.x", out _));
    Assert.False(LanguageSpec.TryParse("tests.registry.spec@1.2.3.4.5", out _));
    Assert.False(LanguageSpec.TryParse("a.b.c@1.0", out _));
    Assert.Throws<RegistryException>(() => new LanguageSpec("tests.registry.spec", "1.x"));
    Assert.Throws<RegistryException>(() => new LanguageSpec("tests.registry.spec", "1.*.3"));
    Assert.Throws<RegistryException>(() => new LanguageSpec("*.registry.spec.more"));
  }
}

/*
 * Checks that C# source libraries and folder libraries compile, load and run through a minimal
 * registered language, and that the Visual Basic compiler does the same. CompileLanguage supplies
 * a runtime with three references and creates the folder and source library classes. The static
 * constructor registers the language once, with the C# extension specifiers, before the tests run.
 * Each test works in a fresh random folder under the host directory and invokes static methods of
 * the built assembly by reflection. The tests cover diagnostics, assembly attributes, cache reuse,
 * compile guards and debug versus release builds.
 */
using System.Globalization;
using System.Reflection;
using System.Runtime.Loader;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Roslyn;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Languages.Roslyn;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Storage.Local;
using Xunit;

namespace Rhino.Runtime.Code.Tests.Compiling;

// The caller's part: the smallest C# language, its runtime (the references a library
// compiles against) and the two library classes it creates.
sealed class CompileCode : Code
{
  /// <summary>
  /// This code is never compiled or run. Every capability is false and every hook does nothing, and
  /// it exists only to be returned by the language's CreateCode.
  /// </summary>
  public CompileCode(ILanguage language) : base(language) { }

  protected override void BeginStreams(RunContext context) { }
  protected override void EndStreams(ResetStreamPolicy resetPolicy) { }
  protected override void BeginTrace(IExecTracer tracer) { }
  protected override void EndTrace() { }

  public override bool CanCompile => false;
  protected override void Compile(BuildContext context) { }
  public override bool IsCached() => false;
  public override bool IsCached(BuildContext context) => false;
  public override void ExpireCache() { }

  public override bool CanRun => false;
  public override bool CanDebug => false;
  public override bool CanProfile => false;
  protected override void Execute(RunContext context) { }
}

sealed class CompileRuntime : RoslynRuntime
{
  public CompileRuntime()
  {
    // These are the references a library compiles against: the core library, the System.Runtime
    // facade, and the assembly that declares SourceIdentityAttribute, which the built assemblies
    // carry.
    References.Add(typeof(object).Assembly);
    References.Add(Assembly.Load("System.Runtime"));
    References.Add(typeof(SourceIdentityAttribute).Assembly);
  }

  public override CultureInfo CurrentCulture { get; set; } = CultureInfo.InvariantCulture;
  /// <summary>
  /// Any package request throws NotSupportedException, so these tests can only compile against the
  /// three fixed references.
  /// </summary>
  public override string AddPackage(RuntimePackage package) => throw new NotSupportedException();
  public override IEnumerable<Assembly> GetGeneratedAssemblies() => Array.Empty<Assembly>();
}

sealed class CompileSourceLibrary : CSharpSourceLibrary
{
  public CompileSourceLibrary(LanguageSpec spec, string name) : base(spec, name) { }
  public CompileSourceLibrary(LanguageSpec spec, ILanguageLibrary library) : base(spec, library) { }
}

sealed class CompileFolderLibrary : CSharpLibrary
{
  public CompileFolderLibrary(LanguageSpec spec, Uri uri) : base(spec, uri) { }
  /// <summary>
  /// A folder library hands itself to a source library with the same spec, so folder builds go
  /// through CompileSourceLibrary.
  /// </summary>
  public override LanguageSourceLibrary CreateSourceLibrary() => new CompileSourceLibrary(LanguageSpec, this);
}

sealed class CompileLanguage : Language<CompileCode>
{
  readonly CompileRuntime _runtime = new CompileRuntime();

  public override LanguageIdentity Id { get; } = new("Compile Tests C#", "tests.compile.csharp", new Version(1, 0));
  public override IEnumerable<IStorageFilter> StorageFilters { get; } = StorageExtensionLanguageSpecifier.CSharpSpecifiers;
  public override IRuntime Runtime => _runtime;

  public override CompileCode CreateCode() => new CompileCode(this);
  public override LanguageLibrary CreateLibrary(Uri uri) => new CompileFolderLibrary(Id, uri);
  public override LanguageSourceLibrary CreateLibrary(string name) => new CompileSourceLibrary(Id, name);
}

/// <summary>
/// The "host" collection puts these tests in the same xUnit collection as the other host tests, so
/// they do not run in parallel with them.
/// </summary>
[Collection("host")]
public class CompileTests
{
  static readonly CompileLanguage s_language = new();

  static CompileTests()
  {
    // Registration happens in the static constructor because it must happen once per process.
    // xUnit creates a new instance for every test, and the instance constructor starts the host
    // each time.
    RhinoCode.Languages.Register(s_language, StorageExtensionLanguageSpecifier.CSharpSpecifiers);
    RhinoCode.StorageSites.TryRegister(new ConsoleFileStorageSite());
  }

  public CompileTests() => Host.Start();

  static string NewFolder()
  {
    // A random folder name per call keeps the files of different tests apart.
    var folder = Path.Combine(Host.Directory, "compile-tests", Path.GetRandomFileName());
    Directory.CreateDirectory(folder);
    return folder;
  }

  static CSharpSourceLibrary SourceLibrary(params (string name, string text)[] files)
  {
    var folder = NewFolder();
    // The library name is "lib" plus the folder's random name without its dot. For example, a
    // folder "ab3x9.k2q" gives "libab3x9k2q".
    var library = (CSharpSourceLibrary)s_language.CreateLibrary("lib" + Path.GetFileName(folder).Replace(".", ""));
    foreach (var (name, text) in files)
      library.Add(new SourceCode(s_language.Id, text, new Uri(Path.Combine(folder, name))));
    return library;
  }

  /// <summary>
  /// Asserts that the reference loads, then invokes a parameterless static method by reflection. A
  /// missing type or method fails with a null reference rather than an assertion message.
  /// </summary>
  static object Call(CompileReference reference, string type, string method)
  {
    Assert.True(reference.TryLoad(out var assembly));
    return assembly!.GetType(type)!.GetMethod(method)!.Invoke(null, null)!;
  }

  /// <summary>
  /// A calls B, which is internal, so both files must build into one assembly. Value gives 21 * 2 =
  /// 42.
  /// </summary>
  const string A = "namespace T { public static class A { public static int Value() => B.Twice(21); } }";
  const string B = "namespace T { static class B { public static int Twice(int x) => x * 2; } }";

  [Fact]
  public void SourceLibraryOfTwoFilesBuildsLoadsAndRuns()
  {
    var library = SourceLibrary(("A.cs", A), ("B.cs", B));

    Assert.True(library.TryCompile(new LibraryBuildContext(), out var reference, out var diagnosis), diagnosis?.ToString());

    Assert.Equal(42, Call(reference, "T.A", "Value"));
    Assert.True(reference.TryLoad(out var assembly));
    // The build stamps a non-empty source id that equals the assembly's GuidAttribute, the library
    // name as the source name, and a title that starts with the name and an underscore.
    Assert.True(SourceIdentityAttribute.TryGetSourceId(assembly!, out var sourceId));
    Assert.NotEqual(Guid.Empty, sourceId);
    Assert.Equal(sourceId.ToString(), assembly!.GetCustomAttribute<System.Runtime.InteropServices.GuidAttribute>()!.Value);
    Assert.True(SourceNameAttribute.TryGetSourceName(assembly, out var name));
    Assert.Equal(library.Name, name);
    Assert.StartsWith(library.Name + "_", assembly.GetCustomAttribute<AssemblyTitleAttribute>()!.Title);
  }

  [Fact]
  public void FolderLibraryBuildsAndSecondBuildComesFromCache()
  {
    var folder = NewFolder();
    File.WriteAllText(Path.Combine(folder, "A.cs"), A);
    File.WriteAllText(Path.Combine(folder, "B.cs"), B);
    var library = s_language.CreateLibrary(new Uri(folder));
    var context = new LibraryBuildContext();

    Assert.True(library.TryBuild(context, out var first, out var diagnosis), diagnosis?.ToString());
    Assert.Equal(42, Call(first, "T.A", "Value"));

    Assert.True(library.TryBuild(new LibraryBuildContext(), out var second, out _));
    // A second build with a new context returns the very same reference object, which shows it was
    // served from the cache.
    Assert.Same(first, second);

    File.WriteAllText(Path.Combine(folder, "B.cs"), B.Replace("x * 2", "x * 3"));
    // The write time is pushed a minute ahead so that B.cs differs from the cached build's state.
    // The rebuild must then give 21 * 3 = 63.
    File.SetLastWriteTime(Path.Combine(folder, "B.cs"), DateTime.Now.AddMinutes(1));
    Assert.True(library.TryBuild(new LibraryBuildContext(), out var third, out diagnosis), diagnosis?.ToString());
    Assert.Equal(63, Call(third, "T.A", "Value"));
  }

  [Fact]
  public void SourceWithErrorFailsWithDiagnosticAtFileAndLine()
  {
    var library = SourceLibrary(("A.cs", A), ("B.cs", "namespace T {\n  static class B {\n    public static int Twice(int x) => y * 2;\n  }\n}"));

    Assert.False(library.TryCompile(new LibraryBuildContext(), out var reference, out var diagnosis));

    Assert.Null(reference);
    var error = Assert.Single(diagnosis, d => d.Severity == DiagnosticSeverity.Error);
    Assert.Equal("CS0103", error.Id);
    Assert.Equal("B.cs", Path.GetFileName(error.Reference.Uri.LocalPath));
    Assert.Equal(3, error.Reference.Position.LineNumber);
    Assert.Equal(39, error.Reference.Position.ColumnNumber);
  }

  /// <summary>
  /// The VB requests compile against the core library, the System.Runtime facade and
  /// Microsoft.VisualBasic.Core.
  /// </summary>
  static CompileReference[] CoreReferences() => new CompileReference[] { typeof(object).Assembly, Assembly.Load("System.Runtime"), Assembly.Load("Microsoft.VisualBasic.Core") };

  [Fact]
  public void VisualBasicCompilesLoadsAndRunsAndReportsErrors()
  {
    var good = new CompileSource("Public Module M\n  Public Function Twice(x As Integer) As Integer\n    Return x * 2\n  End Function\nEnd Module", "M.vb");
    // A new GUID-based assembly name per request means each emitted stream carries a name not yet
    // loaded into the default load context.
    var request = new VBCompileRequest(new BuildOptions(), "vb" + Guid.NewGuid().ToString("N"), new[] { good }, CoreReferences());

    Assert.True(VBCompiler.TryCompile(request, out var stream, out var diagnosis), diagnosis.ToString());
    var assembly = AssemblyLoadContext.Default.LoadFromStream(stream);
    Assert.Equal(42, assembly.GetType("M")!.GetMethod("Twice")!.Invoke(null, new object[] { 21 }));

    var bad = new CompileSource(good.Text.Replace("x * 2", "y * 2"), "M.vb");
    request = new VBCompileRequest(new BuildOptions(), "vb" + Guid.NewGuid().ToString("N"), new[] { bad }, CoreReferences());

    Assert.False(VBCompiler.TryCompile(request, out _, out diagnosis));
    var error = Assert.Single(diagnosis, d => d.Severity == DiagnosticSeverity.Error);
    // BC30451 is the VB error for the undeclared y, and the test expects it on the third line,
    // where the Return statement is.
    Assert.Equal("BC30451", error.Id);
    Assert.Equal("M.vb", Path.GetFileName(error.Reference.Uri.LocalPath));
    Assert.Equal(3, error.Reference.Position.LineNumber);
  }

  [Fact]
  public void CompileGuardsReachTheSource()
  {
    // Only TESTS_COMPILE is added by the test, so the expected "library custom" also requires the
    // library build itself to define LIBRARY.
    var library = SourceLibrary(("G.cs", "namespace T { public static class G { public static string Value() {\n  var s = \"\";\n#if LIBRARY\n  s += \"library \";\n#endif\n#if TESTS_COMPILE\n  s += \"custom\";\n#endif\n  return s; } } }"));
    var context = new LibraryBuildContext();
    context.CompileGuards.Add("TESTS_COMPILE");

    Assert.True(library.TryCompile(context, out var reference, out var diagnosis), diagnosis?.ToString());
    Assert.Equal("library custom", Call(reference, "T.G", "Value"));

    var options = new BuildOptions();
    options.CompileGuards.Add("TESTS_COMPILE");
    var vb = new CompileSource("Public Module G\n  Public Function Value() As Integer\n#If TESTS_COMPILE Then\n    Return 1\n#Else\n    Return 0\n#End If\n  End Function\nEnd Module", "G.vb");
    // The same guard in BuildOptions must reach the VB compiler, which selects the first branch
    // and so returns 1.
    Assert.True(VBCompiler.TryCompile(new VBCompileRequest(options, "vb" + Guid.NewGuid().ToString("N"), new[] { vb }, CoreReferences()), out var stream, out diagnosis), diagnosis.ToString());
    Assert.Equal(1, AssemblyLoadContext.Default.LoadFromStream(stream).GetType("G")!.GetMethod("Value")!.Invoke(null, null));
  }

  [Fact]
  public void DebugAndReleaseBuildKindsBuildApart()
  {
    var library = SourceLibrary(("K.cs", "namespace T { public static class K { public static string Kind() {\n#if DEBUG\n  return \"debug\";\n#else\n  return \"release\";\n#endif\n} } }"));

    // The same source is built once per build kind, and the DEBUG symbol then decides which string
    // Kind returns.
    Assert.True(library.TryCompile(new LibraryBuildContext(BuildKind.Debug), out var debug, out var diagnosis), diagnosis?.ToString());
    Assert.True(library.TryCompile(new LibraryBuildContext(BuildKind.Release), out var release, out diagnosis), diagnosis?.ToString());

    Assert.Equal("debug", Call(debug, "T.K", "Kind"));
    Assert.Equal("release", Call(release, "T.K", "Kind"));
    Assert.True(debug.TryLoad(out var debugAssembly));
    Assert.True(release.TryLoad(out var releaseAssembly));
    // A debug build carries a DebuggableAttribute with the JIT optimizer disabled, and a release
    // build one with it enabled.
    Assert.True(debugAssembly!.GetCustomAttribute<System.Diagnostics.DebuggableAttribute>()!.IsJITOptimizerDisabled);
    Assert.False(releaseAssembly!.GetCustomAttribute<System.Diagnostics.DebuggableAttribute>()!.IsJITOptimizerDisabled);
  }

  [Fact]
  public void ReferenceThatDoesNotExistFailsTheBuild()
  {
    // The leading comment names an assembly that does not exist. The build must fail with exactly
    // one diagnostic, an error whose message contains that name.
    var library = SourceLibrary(("R.cs", "// r \"no-such-assembly.dll\"\nnamespace T { public static class R { } }"));

    Assert.False(library.TryCompile(new LibraryBuildContext(), out var reference, out var diagnosis));

    Assert.Null(reference);
    var error = Assert.Single(diagnosis);
    Assert.Equal(DiagnosticSeverity.Error, error.Severity);
    Assert.Contains("no-such-assembly", error.Message);
  }
}

/*
 * Sets up the process-wide runtime once for every test class. The static constructor points
 * RhinoCode at a per-process temp folder, registers the built-in languages and installs a
 * TestPlatform. Test classes call Start in their constructors only so that this constructor is
 * sure to have run. They join the non-parallel host collection because all of this is global
 * state. TestPlatform offers no references, libraries or debugging, and collects written text in
 * two buffers.
 */
using System.Text;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Storage;
using Xunit;

namespace Rhino.Runtime.Code.Tests;

// The host's part, done once for every test: a runtime folder of its own, the built-in languages and a platform.
public sealed class Host
{
  public static string Directory { get; }

  static Host()
  {
    // Adding the process id keeps concurrent test runs from sharing a folder.
    Directory = Path.Combine(Path.GetTempPath(), "rhinocode-tests-" + Environment.ProcessId);
    RhinoCode.SetDirectory(Directory);
    RhinoCode.Languages.RegisterPlainText();
    RhinoCode.Languages.RegisterJson();
    RhinoCode.Languages.RegisterYaml();
    RhinoCode.Languages.RegisterGitDotFile();
    RhinoCode.Platforms.Register(TestPlatform.Instance);
  }

  /// <summary>
  /// It has no body; calling it is enough to make the runtime run the static constructor, which
  /// runs at most once.
  /// </summary>
  public static void Start() { }
}

/// <summary>
/// DisableParallelization keeps this collection from running alongside others, since RhinoCode
/// registration is shared by all tests.
/// </summary>
[CollectionDefinition("host", DisableParallelization = true)]
public sealed class HostCollection { }

// The host's part: a platform that keeps what is written to it.
public sealed class TestPlatform : Rhino.Runtime.Code.Platform.Platform
{
  public static TestPlatform Instance { get; } = new TestPlatform("platform", new Version(1, 0));

  readonly IParamValueConverter[] _converters;

  public TestPlatform(string family, Version version, params IParamValueConverter[] converters)
  {
    Id = new PlatformIdentity("Tests Hosting", "tests", "Platform of the tests", "tests.hosting", "tests.hosting." + family, version);
    _converters = converters;
  }

  public StringBuilder Output { get; } = new StringBuilder();
  public StringBuilder Errors { get; } = new StringBuilder();

  public override PlatformIdentity Id { get; }
  public override IPlatformDocument ActiveDocument => null;
  public override IEnumerable<CompileReference> References => Array.Empty<CompileReference>();
  public override IEnumerable<IStorageExtensionFilter> ReferenceFilters => Array.Empty<IStorageExtensionFilter>();
  public override IEnumerable<EditorLibrary> EditorLibraries => Array.Empty<EditorLibrary>();
  /// <summary>
  /// Returns the array the constructor received; the shared Instance passes none, so it is empty.
  /// </summary>
  public override IEnumerable<IParamValueConverter> Converters => _converters;
  public override IEnumerable<CompileGuard> GetCompileGuards(BuildKind buildKind) => Array.Empty<CompileGuard>();
  public override bool TryGetAssemblyPath(string name, out string path) { path = null; return false; }
  public override void Write(string text) => Output.Append(text);
  public override void WriteError(string text) => Errors.Append(text);
  public override void Pause(PauseContext context) { }
  public override void Resume() { }
  public override IDebugControls CreateDebugControls() => null;
}

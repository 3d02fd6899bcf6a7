using System.Text;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Storage;
using Xunit;

namespace Rhino.Runtime.Code.Tests.Hosting;

// The host's part: a platform that keeps what is written to it.
public sealed class TestPlatform : Rhino.Runtime.Code.Platform.Platform
{
  public static TestPlatform Instance { get; } = new TestPlatform("platform", new Version(1, 0));

  public TestPlatform(string family, Version version)
  {
    Id = new PlatformIdentity("Tests Hosting", "tests", "Platform of the hosting tests", "tests.hosting", "tests.hosting." + family, version);
  }

  public StringBuilder Output { get; } = new StringBuilder();
  public StringBuilder Errors { get; } = new StringBuilder();

  public override PlatformIdentity Id { get; }
  public override IPlatformDocument ActiveDocument => null;
  public override IEnumerable<CompileReference> References => Array.Empty<CompileReference>();
  public override IEnumerable<IStorageExtensionFilter> ReferenceFilters => Array.Empty<IStorageExtensionFilter>();
  public override IEnumerable<EditorLibrary> EditorLibraries => Array.Empty<EditorLibrary>();
  public override IEnumerable<IParamValueConverter> Converters => Array.Empty<IParamValueConverter>();
  public override IEnumerable<CompileGuard> GetCompileGuards(BuildKind buildKind) => Array.Empty<CompileGuard>();
  public override bool TryGetAssemblyPath(string name, out string path) { path = null; return false; }
  public override void Write(string text) => Output.Append(text);
  public override void WriteError(string text) => Errors.Append(text);
  public override void Pause(PauseContext context) { }
  public override void Resume() { }
  public override IDebugControls CreateDebugControls() => null;
}

[Collection("host")]
public class PlatformTests
{
  public PlatformTests()
  {
    Host.Start();
    RhinoCode.Platforms.Register(TestPlatform.Instance);
  }

  [Fact]
  public void RunOutputReachesRegisteredPlatform()
  {
    var platform = TestPlatform.Instance;
    platform.Output.Clear();
    platform.Errors.Clear();

    Assert.Contains(platform, RhinoCode.Platforms.WherePasses(new PlatformSpec("tests.hosting.platform")));

    var output = Encoding.UTF8.GetBytes("out text");
    PlatformStream.CreateOutput().Write(output, 0, output.Length);
    RhinoCode.Platforms.WriteLine("a line");
    var error = Encoding.UTF8.GetBytes("error text");
    PlatformStream.CreateError().Write(error, 0, error.Length);

    Assert.Equal("out texta line" + Environment.NewLine, platform.Output.ToString());
    Assert.Equal("error text", platform.Errors.ToString());
  }

  [Fact]
  public void InternetAccessFollowsPlatformOptionsAndBlockSetting()
  {
    var options = TestPlatform.Instance.Options;
    var blocked = Environment.GetEnvironmentVariable("RHINOCODE_BLOCK_INTERNET");
    try
    {
      Environment.SetEnvironmentVariable("RHINOCODE_BLOCK_INTERNET", null);
      Assert.True(RhinoCode.CanAccessInternet);

      options.CanAccessInternet = false;
      Assert.False(RhinoCode.CanAccessInternet);

      options.CanAccessInternet = true;
      Environment.SetEnvironmentVariable("RHINOCODE_BLOCK_INTERNET", "1");
      Assert.False(RhinoCode.CanAccessInternet);
    }
    finally
    {
      options.CanAccessInternet = true;
      Environment.SetEnvironmentVariable("RHINOCODE_BLOCK_INTERNET", blocked);
    }
  }
}

/*
 * Checks that text written through the platform output and error streams, through
 * RhinoCode.Platforms.WriteLine and by a running script all lands in the test platform's Output
 * and Errors buffers. It also checks that internet access is refused when either the platform
 * options or the RHINOCODE_BLOCK_INTERNET variable forbid it. Each test starts the shared host in
 * its constructor. The "host" collection keeps these tests from running in parallel with others
 * that touch the same registries and environment.
 */
using System.Text;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Tests.Running;
using Xunit;

namespace Rhino.Runtime.Code.Tests.Hosting;

[Collection("host")]
public class PlatformTests
{
  public PlatformTests() => Host.Start();

  [Fact]
  public void RunOutputReachesRegisteredPlatform()
  {
    var platform = TestPlatform.Instance;
    // TestPlatform.Instance is shared, so earlier tests may have written to it; the exact-equality
    // asserts below need both buffers empty first.
    platform.Output.Clear();
    platform.Errors.Clear();

    // The platform must be found under the spec id "tests.hosting.platform" for the writes below
    // to be checked against it.
    Assert.Contains(platform, RhinoCode.Platforms.WherePasses(new PlatformSpec("tests.hosting.platform")));

    var output = Encoding.UTF8.GetBytes("out text");
    var outputStream = PlatformStream.CreateOutput();
    outputStream.Write(output, 0, output.Length);
    // "é" is two bytes in UTF-8; writing them one at a time checks that the stream joins a
    // character split across writes, so "é" arrives whole.
    var accent = Encoding.UTF8.GetBytes("é");
    outputStream.Write(accent, 0, 1);
    outputStream.Write(accent, 1, 1);
    RhinoCode.Platforms.WriteLine("a line");
    var error = Encoding.UTF8.GetBytes("error text");
    PlatformStream.CreateError().Write(error, 0, error.Length);

    // Stream writes add no separator, and only WriteLine appends Environment.NewLine.
    Assert.Equal("out textéa line" + Environment.NewLine, platform.Output.ToString());
    Assert.Equal("error text", platform.Errors.ToString());

    // The default streams send the script's print to the platform output; the second script's
    // throw statement surfaces as InvalidOperationException.
    RhinoCode.RunScript(RunHost.Create("print run text"), new RunContext(defaultOutputStream: true, defaultErrorStream: true));
    Assert.Throws<InvalidOperationException>(() =>
      RhinoCode.RunScript(RunHost.Create("throw run error"), new RunContext(defaultOutputStream: true, defaultErrorStream: true)));
    // EndsWith, because the buffer still holds the text written above.
    Assert.EndsWith("run text" + Environment.NewLine, platform.Output.ToString());
    Assert.Contains("run error", platform.Errors.ToString());
  }

  [Fact]
  public void InternetAccessFollowsPlatformOptionsAndBlockSetting()
  {
    var options = TestPlatform.Instance.Options;
    // Saved so the finally block can put the variable back as it was.
    var blocked = Environment.GetEnvironmentVariable("RHINOCODE_BLOCK_INTERNET");
    try
    {
      Environment.SetEnvironmentVariable("RHINOCODE_BLOCK_INTERNET", null);
      Assert.True(RhinoCode.CanAccessInternet);

      options.CanAccessInternet = false;
      Assert.False(RhinoCode.CanAccessInternet);

      options.CanAccessInternet = true;
      // The variable blocks access even while the options allow it.
      Environment.SetEnvironmentVariable("RHINOCODE_BLOCK_INTERNET", "1");
      Assert.False(RhinoCode.CanAccessInternet);
    }
    finally
    {
      // The options and the environment are process-wide, so both are restored even if an assert
      // fails.
      options.CanAccessInternet = true;
      Environment.SetEnvironmentVariable("RHINOCODE_BLOCK_INTERNET", blocked);
    }
  }
}

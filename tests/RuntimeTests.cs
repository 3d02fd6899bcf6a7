/*
 * Checks the runtime's host services: moving its working directory, which relocates logs and
 * stage, logging by level, purging old files by age, stage ids, and running external processes
 * through a shell. The process tests look at exit codes, captured or streamed output and
 * cancellation. Every class sits in the "host" collection, so xUnit runs them one after another
 * over the runtime's shared static state, and the directory test puts the shared directory back
 * when it ends.
 */
using System.Diagnostics;
using Xunit;

namespace Rhino.Runtime.Code.Tests.Hosting;

[Collection("host")]
public class RuntimeTests
{
  public RuntimeTests() => Host.Start();

  const string Shell = "/bin/sh";
  /// <summary>
  /// Writes two lines to standard output and one to standard error, then exits with 3, so each test
  /// can tell the streams apart and check the exit code.
  /// </summary>
  const string Script = "-c \"echo out; echo more; echo err >&2; exit 3\"";

  /// <summary>
  /// Backdates a file's write time so the purge sees it as older than it is.
  /// </summary>
  static void MakeOld(string path, TimeSpan age)
  {
    File.WriteAllText(path, "old");
    File.SetLastWriteTimeUtc(path, DateTime.UtcNow - age);
  }

  [Fact]
  public async Task SetDirectoryMovesLogsAndPurgeRemovesOldFiles()
  {
    var dir = Path.Combine(Path.GetTempPath(), "rhinocode-tests-runtime-" + Guid.NewGuid().ToString("N"));
    try
    {
      RhinoCode.SetDirectory(dir);
      Assert.Equal(Path.Combine(dir, "logs"), RhinoCode.LogsDirectory);
      Assert.Equal(Path.Combine(dir, "stage"), RhinoCode.Stage.Directory);

      var logged = new List<string>();
      RhinoCode.Logger.MessageLogged += (l, e) => logged.Add(e.Message);
      RhinoCode.Logger.Info("runtime test line");
      RhinoCode.Logger.Debug("below the level");
      // Only the Info message is raised, so the logger's level sits above Debug; the Debug line
      // shows up neither in the event nor in Text.
      Assert.Equal(new[] { "runtime test line" }, logged);
      // The logs directory is new, so exactly one log file exists, the one the runtime now writes
      // to.
      Assert.Contains("runtime test line", File.ReadAllText(Assert.Single(Directory.GetFiles(RhinoCode.LogsDirectory))));
      Assert.Contains("runtime test line", RhinoCode.Logger.Text);
      Assert.DoesNotContain("below the level", RhinoCode.Logger.Text);

      var stage = RhinoCode.Stage.New();
      Assert.Equal(RhinoCode.Stage.Directory, Path.GetDirectoryName(stage));
      // Each call with no name gives a different path inside the stage directory; a name is used
      // as the entry name.
      Assert.NotEqual(stage, RhinoCode.Stage.New());
      Assert.Equal(Path.Combine(RhinoCode.Stage.Directory, "named"), RhinoCode.Stage.New("named"));

      var log10 = Path.Combine(RhinoCode.LogsDirectory, "ten-days.log");
      var stage10 = Path.Combine(RhinoCode.Stage.Directory, "ten-days");
      var stage40 = Path.Combine(RhinoCode.Stage.Directory, "forty-days");
      var fresh = RhinoCode.Stage.New();
      MakeOld(log10, TimeSpan.FromDays(10));
      MakeOld(stage10, TimeSpan.FromDays(10));
      MakeOld(stage40, TimeSpan.FromDays(40));
      File.WriteAllText(fresh, "fresh");

      // defaults: logs older than a week, stage older than a month
      await RhinoCode.RunPurgeAsync();
      // A 10-day log is past the one-week default and goes, while a 10-day stage entry is under a
      // month and stays; the 40-day one goes.
      Assert.False(File.Exists(log10));
      Assert.True(File.Exists(stage10));
      Assert.False(File.Exists(stage40));

      // With a one-day limit the 10-day stage entry goes too, while the file written moments ago
      // stays, and the logger's text survives the purge.
      await RhinoCode.RunPurgeAsync(TimeSpan.FromDays(1));
      Assert.False(File.Exists(stage10));
      Assert.True(File.Exists(fresh));
      Assert.Contains("runtime test line", RhinoCode.Logger.Text);
    }
    finally
    {
      // The runtime is pointed back at the shared host directory before the temp directory is
      // deleted, so later tests in the collection don't log or stage into a folder that no longer
      // exists.
      RhinoCode.SetDirectory(Host.Directory);
      Directory.Delete(dir, true);
    }
  }

  [Fact]
  public void StageUniqueIdIsStableShortAndFileFriendly()
  {
    var id = RhinoCode.Stage.CreateUniqueId("some library signature");

    // The id is eight characters, the same for the same input, different for another input, and
    // usable as a file name.
    Assert.Equal(8, id.Length);
    Assert.Equal(id, RhinoCode.Stage.CreateUniqueId("some library signature"));
    Assert.NotEqual(id, RhinoCode.Stage.CreateUniqueId("another library signature"));
    Assert.Equal(-1, id.IndexOfAny(Path.GetInvalidFileNameChars()));
  }

  [Fact]
  public void RunProcessHandsBackExitCodeOutputAndErrors()
  {
    var result = RhinoCode.RunProcess(Shell, Script, CancellationToken.None);
    Assert.Equal(3, result.ExitCode);
    // The plain overload hands back all standard output as one string and logs the exit code.
    Assert.Equal("out\nmore\n", result.Output);
    Assert.StartsWith("err" + Environment.NewLine, result.Error);
    Assert.Contains("Process exited with code 3", RhinoCode.Logger.Text);

    var output = new List<string>();
    var errors = new List<string>();
    // Each handler gets one line per call on a reader thread; a null Data marks the end of the
    // stream and is skipped, and the lock guards the list across those threads.
    result = RhinoCode.RunProcess(Shell, Script, CancellationToken.None,
      (s, e) => { if (e.Data != null) lock (output) output.Add(e.Data); },
      (s, e) => { if (e.Data != null) lock (errors) errors.Add(e.Data); });
    Assert.Equal(3, result.ExitCode);
    Assert.Equal(new[] { "out", "more" }, output);
    Assert.Equal(new[] { "err" }, errors);

    var lines = new List<string>();
    errors.Clear();
    result = RhinoCode.RunProcess(Shell, Script, CancellationToken.None,
      line => lines.Add(line),
      (s, e) => { if (e.Data != null) lock (errors) errors.Add(e.Data); });
    Assert.Equal(3, result.ExitCode);
    Assert.Equal(new[] { "out", "more" }, lines);
    Assert.Equal(new[] { "err" }, errors);
  }

  [Fact]
  public async Task RunProcessAsyncAndBackgroundHandBackTheirResults()
  {
    var result = await RhinoCode.RunProcessAsync(Shell, Script, CancellationToken.None);
    Assert.Equal(3, result.ExitCode);
    Assert.StartsWith("out" + Environment.NewLine + "more" + Environment.NewLine, result.Output);
    Assert.StartsWith("err" + Environment.NewLine, result.Error);

    var output = new List<string>();
    using var process = RhinoCode.RunBackgroundProcess(Shell, Script,
      (s, e) => { if (e.Data != null) lock (output) output.Add(e.Data); },
      (s, e) => { });
    Assert.True(process.WaitForExit(10000));
    // WaitForExit with a timeout can return before the redirected output handlers have seen every
    // line; the call without a timeout waits for them, so the output list is complete.
    process.WaitForExit();
    Assert.Equal(3, process.ExitCode);
    Assert.Equal(new[] { "out", "more" }, output);

    using var logged = RhinoCode.RunBackgroundProcess(Shell, "-c \"echo background-line\"");
    logged.WaitForExit();
    Assert.Equal(0, logged.ExitCode);
    // With no handlers given, the process's output is written to the runtime's log.
    Assert.Contains("background-line", RhinoCode.Logger.Text);
  }

  [Fact]
  public async Task CancelledOrMissingProcessStops()
  {
    using var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(1));
    var watch = Stopwatch.StartNew();
    // The token fires after one second, long before sleep's 30 seconds; the run returns well under
    // ten seconds with a nonzero exit code, so cancellation ends the process.
    var result = await RhinoCode.RunProcessAsync("sleep", "30", cancel.Token);
    Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10));
    Assert.NotEqual(0, result.ExitCode);

    Assert.Throws<System.ComponentModel.Win32Exception>(() =>
      RhinoCode.RunProcess("/no/such/program-of-the-tests", string.Empty, CancellationToken.None));
  }
}

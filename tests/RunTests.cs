using System.Text;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.Runtime.Code.Execution.Profiling;
using Xunit;

namespace Rhino.Runtime.Code.Tests.Running;

[Collection("host")]
public class RunTests
{
  public RunTests()
  {
    Host.Start();
    RunHost.Start();
  }

  static string Text(MemoryStream stream) => Encoding.UTF8.GetString(stream.ToArray());

  // a run compiles, hands inputs to Execute, collects outputs and stream text, times its steps
  [Fact]
  public void RunScriptRunsCodeWithContext()
  {
    var code = RunHost.Create("in a\nset b a + 1\nprint b\nout b");
    var output = new MemoryStream();
    var context = new RunContext { OutputStream = output, CollectPerformanceMetrics = true };
    context.Inputs.Set("a", 41L);

    Assert.Same(code, RhinoCode.RunScript(code, context));

    Assert.Equal(42L, context.Outputs.Get("b"));
    Assert.Equal("42" + Environment.NewLine, Text(output));
    Assert.Equal(1, code.CompileCount);
    Assert.True(context.LastBuildTimeSpan > TimeSpan.Zero);
    Assert.True(context.LastRunTimeSpan >= context.LastExecuteTimeSpan);
    Assert.True(context.LastExecuteTimeSpan > TimeSpan.Zero);
  }

  // an asynchronous run executes on another thread and hands back the code
  [Fact]
  public async Task RunScriptAsyncRunsOnAnotherThread()
  {
    var code = RunHost.Create("set a 1");
    var thread = Environment.CurrentManagedThreadId;

    Assert.Same(code, await RhinoCode.RunScriptAsync(code));

    Assert.NotEqual(thread, code.ExecThreadId);
  }

  // the async header decides between an asynchronous and a synchronous run
  [Fact]
  public async Task RunScriptAsyncMaybeFollowsAsyncHeader()
  {
    var asyncCode = RunHost.Create("# async: true\nin a\nout a");
    var context = new RunContext();
    context.Inputs.Set("a", "x");
    var thread = Environment.CurrentManagedThreadId;
    await RhinoCode.RunScriptAsyncMaybe(asyncCode, context);
    Assert.NotEqual(thread, asyncCode.ExecThreadId);
    Assert.Equal("x", context.Outputs.Get("a"));

    var syncCode = RunHost.Create("# async: false\nset a 1");
    var task = RhinoCode.RunScriptAsyncMaybe(syncCode, new RunContext());
    Assert.True(task.IsCompleted);
    Assert.Equal(Environment.CurrentManagedThreadId, syncCode.ExecThreadId);
  }

  // inputs converted by a registered converter and marshalled by the language runtime,
  // outputs marshalled back
  [Fact]
  public void RunConvertsAndMarshalsParams()
  {
    var code = RunHost.Create("in a\nset b a + 1\nout b");
    var context = new RunContext();
    Assert.True(RhinoCode.ParamConverters.TryGetConverter(RunHost.IntConverterId, out var converter));
    // a subset holds the platform's converter and the registered one, each once
    Assert.Equal(2, RhinoCode.ParamConverters.WherePasses(new ParamConverterSpec("tests.running.converter")).Query().Count());
    context.Inputs.ConvertPolicy = ConvertPolicy.ConvertAndMarsh;
    context.Outputs.ConvertPolicy = ConvertPolicy.ConvertAndMarsh;
    context.Inputs.Set("a", "41");
    context.Inputs.SetConverter("a", converter);

    RhinoCode.RunScript(code, context);

    Assert.Equal(42, Assert.IsType<int>(context.Outputs.Get("b")));
    Assert.Equal(42, context.Outputs["b"]);
  }

  // an explicit policy is the one applied, whatever the set's own policy
  [Fact]
  public void ConvertFollowsPolicyArgument()
  {
    var values = new ContextParams(ConvertDirection.Incoming) { ConvertPolicy = ConvertPolicy.Skip };
    values.Set("a", "41");
    values.SetConverter("a", new IntFromTextConverter());

    values.Convert(ConvertPolicy.Convert, RunHost.Language);
    Assert.IsType<int>(values.Get("a"));

    values.Convert(ConvertPolicy.Marsh, RunHost.Language);
    Assert.IsType<long>(values.Get("a"));
  }

  // the inspector sees a run once, before and after, and a failing run's exception
  [Fact]
  public void InspectorSeesEachRunOnce()
  {
    var code = RunHost.Create("set a 1");
    var context = new RunContext();
    RhinoCode.RunScript(code, context);
    Assert.Equal(new[] { "before", "after" }, RunHost.Inspector.EventsOf(code));
    Assert.All(RunHost.Inspector.Seen.Where(s => s.Code == code), s => Assert.Same(context, s.Context));

    var failing = RunHost.Create("throw no");
    Assert.Throws<InvalidOperationException>(() => RhinoCode.RunScript(failing, new RunContext()));
    Assert.Equal(new[] { "before", "exception" }, RunHost.Inspector.EventsOf(failing));

    var denied = RunHost.Create("in a\nout a");
    RunHost.Inspector.Deny.Add(denied.Id);
    var deniedContext = new RunContext();
    deniedContext.Inputs.Set("a", 1L);
    RhinoCode.RunScript(denied, deniedContext);
    Assert.Empty(denied.ExecutedLines);
    Assert.False(deniedContext.Outputs.Contains("a"));
  }

  // the inspector sees the packages a restore asks for, and a package it refuses is not installed
  [Fact]
  public void InspectorSeesPackageRestore()
  {
    var code = RunHost.Create("#r \"nuget: Tests.Running.Refused, 1.0.0\"\nset a 1");
    IEnumerable<IPackage> restored = null;
    code.PackagesRestored += (_, args) => restored = args.Packages;

    Assert.True(RhinoCode.TryRestorePackages(code));

    lock (RunHost.Inspector.Packages)
      Assert.Contains(RunHost.Inspector.Packages, p => p.Id == "Tests.Running.Refused");
    Assert.Empty(restored);
  }

  // a breakpoint pauses on its line, step over / in / out and continue move as NextStep decides,
  // watch expressions read the frame's variables
  [Fact]
  public void DebugPausesOnBreakpointAndSteps()
  {
    var code = RunHost.Create(string.Join("\n",
      "set a 1",        // 2
      "def f",          // 3
      "set a a + 10",   // 4
      "set c 5",        // 5
      "end",            // 6
      "call f",         // 7
      "set b a + 1",    // 8
      "call f",         // 9
      "set d 7",        // 10
      "out b"));        // 11
    var controls = new RunDebugControls(
      c => c.StepOver(),   // 7 -> 8, over the call
      c => c.StepIn(),     // 8 -> 9
      c => c.StepIn(),     // 9 -> into f
      c => c.StepOver(),   // -> 4
      c => c.StepOut(),    // -> back at the call on 9
      c => c.Continue());  // -> breakpoint on 11
    controls.Breakpoints.Add(new CodeReferenceBreakpoint(code.TraceUri, 7));
    controls.Breakpoints.Add(new CodeReferenceBreakpoint(code.TraceUri, 11));
    controls.Expressions.Set(new[] { new DebugExpression("a") });
    code.DebugControls = controls;
    var context = new DebugContext();

    RhinoCode.RunScript(code, context);

    Assert.Equal(new[] { 7, 8, 9, 3, 4, 9, 11 }, controls.Pauses.Select(f => f.Reference.Position.LineNumber));
    Assert.Equal(ExecEvent.Call, controls.Pauses[3].Event);
    Assert.Equal(ExecEvent.Return, controls.Pauses[5].Event);
    Assert.Equal(1L, controls.Watches[0]["a"]);
    Assert.Equal(11L, controls.Watches[2]["a"]);
    Assert.Equal(12L, context.Outputs.Get("b"));
    Assert.Equal(DebugControlsState.Disconnected, controls.State);
  }

  // pause on exception follows the controls' policy
  [Theory]
  [InlineData(DebugPauseOnExceptionPolicy.PauseOnAny, true)]
  [InlineData(DebugPauseOnExceptionPolicy.PauseOnUncaught, true)]
  [InlineData(DebugPauseOnExceptionPolicy.PauseOnNone, false)]
  public void DebugPauseOnExceptionFollowsPolicy(DebugPauseOnExceptionPolicy policy, bool pauses)
  {
    var code = RunHost.Create("set a 1\nthrow boom");
    var controls = new RunDebugControls();
    controls.SetPauseOnExceptionPolicy(policy);
    code.DebugControls = controls;

    Assert.Throws<InvalidOperationException>(() => RhinoCode.RunScript(code, new DebugContext()));

    Assert.Equal(pauses ? 1 : 0, controls.Pauses.Count);
    if (pauses)
    {
      Assert.Equal(ExecEvent.Exception, controls.Pauses[0].Event);
      Assert.Equal(3, controls.PausedLine(0));
      Assert.Equal("boom", controls.Pauses[0].Exception.Message);
    }
  }

  // Stop ends the run with DebugStopException, the lines after the pause never run
  [Fact]
  public void DebugStopEndsRun()
  {
    var code = RunHost.Create("set a 1\nset b 2\nout b");
    var controls = new RunDebugControls(c => c.Stop());
    controls.Breakpoints.Add(new CodeReferenceBreakpoint(code.TraceUri, 3));
    code.DebugControls = controls;
    var context = new DebugContext { ErrorStream = new MemoryStream() };

    Assert.Throws<DebugStopException>(() => RhinoCode.RunScript(code, context));

    Assert.Equal(new[] { 2 }, code.ExecutedLines);
    Assert.False(context.Outputs.Contains("b"));
    Assert.Equal(0, context.ErrorStream.Length);
  }

  // a breakpoint on a line that never runs does not pause; debugging needs controls
  [Fact]
  public void DebugBreakpointOnLineNeverRunDoesNotPause()
  {
    var code = RunHost.Create("set a 1\ndef f\nset a 2\nend\nout a");
    Assert.Throws<NoDebugControlsException>(() => RhinoCode.RunScript(code, new DebugContext()));

    var controls = new RunDebugControls(c => c.Stop());
    controls.Breakpoints.Add(new CodeReferenceBreakpoint(code.TraceUri, 4));
    code.DebugControls = controls;
    var context = new DebugContext();

    RhinoCode.RunScript(code, context);

    Assert.Empty(controls.Pauses);
    Assert.Equal(1L, context.Outputs.Get("a"));
  }

  // a profiled run goes through the code's profiler
  [Fact]
  public void ProfileTracesThroughProfiler()
  {
    var code = RunHost.Create("set a 1\ndef f\nset b 2\nend\ncall f");
    var data = new RunProfilerData();
    code.Profiler = new RunProfiler(data);
    var context = new ProfileContext();

    RhinoCode.RunScript(code, context);

    Assert.Equal(new[] { 2, 6, 4 }, data.Frames.Where(f => f.Event == ExecEvent.Line).Select(f => f.Reference.Position.LineNumber));
    Assert.Equal(2, data.Frames.Count(f => f.Event == ExecEvent.Call));
    Assert.Equal(1, data.GetRunCount());
    Assert.Equal(context.Id, data.GetLastContext());
    Assert.False(data.Recording);
  }

  // a context runs a code once at a time, a code runs once at a time on a thread, a context needs an id
  [Fact]
  public void RunGroupRules()
  {
    var code = RunHost.Create("set a 1\nset b 2\nout b");
    var context = new DebugContext();
    Exception sameContext = null, otherContext = null;
    var controls = new RunDebugControls(c =>
    {
      sameContext = Record.Exception(() => RhinoCode.RunScript(code, context));
      otherContext = Record.Exception(() => RhinoCode.RunScript(code, new RunContext()));
    });
    controls.Breakpoints.Add(new CodeReferenceBreakpoint(code.TraceUri, 3));
    code.DebugControls = controls;

    RhinoCode.RunScript(code, context);

    Assert.IsType<RunGroupExistsException>(sameContext);
    Assert.IsType<ExclusiveContextException>(otherContext);
    Assert.Equal(2L, context.Outputs.Get("b"));
    Assert.Throws<BadRunGroupNameException>(() => RhinoCode.RunScript(code, new RunContext(ContextIdentity.Empty)));
  }

  // a plain-text code can't run and is refused
  [Fact]
  public void PlainTextIsRefused()
  {
    Assert.Throws<ExecuteException>(() => RhinoCode.RunScript("#! rhinocode.builtin.text\nhello", new RunContext()));
  }

  // a cached code is not compiled twice; a changed text or NeverCache compiles again
  [Fact]
  public void CachedCodeCompilesOnce()
  {
    var code = RunHost.Create("set a 1");
    var context = new RunContext();

    RhinoCode.RunScript(code, context);
    RhinoCode.RunScript(code, context);
    Assert.Equal(1, code.CompileCount);

    code.Text.Set(RunHost.Bang + "set a 2");
    RhinoCode.RunScript(code, context);
    Assert.Equal(2, code.CompileCount);

    context.CachePolicy = CachePolicy.NeverCache;
    RhinoCode.RunScript(code, context);
    Assert.Equal(3, code.CompileCount);
  }

  // a conversion error in an input fails the run before Execute, is written to the error stream and thrown
  [Fact]
  public void InputConversionErrorFailsRun()
  {
    var code = RunHost.Create("in a\nout a");
    var context = new RunContext { ErrorStream = new MemoryStream() };
    context.Inputs.Set("a", "not a number");
    context.Inputs.SetConverter("a", new IntFromTextConverter());

    var error = Assert.Throws<ParamConvertException>(() => RhinoCode.RunScript(code, context));

    Assert.Empty(code.ExecutedLines);
    Assert.Contains(error.Message, Text((MemoryStream)context.ErrorStream));
    Assert.Equal(new[] { "before", "exception" }, RunHost.Inspector.EventsOf(code));
  }

  // an exception inside Execute is written to the error stream and rethrown; the run group is closed
  [Fact]
  public void ExceptionInExecuteIsWrittenAndRethrown()
  {
    var code = RunHost.Create("set a 1\nthrow broken here\nout a");
    var context = new RunContext { ErrorStream = new MemoryStream() };

    var error = Assert.Throws<InvalidOperationException>(() => RhinoCode.RunScript(code, context));

    Assert.Equal("broken here", error.Message);
    Assert.Contains("broken here", Text((MemoryStream)context.ErrorStream));
    Assert.False(context.Outputs.Contains("a"));
    Assert.Throws<InvalidOperationException>(() => RhinoCode.RunScript(code, context));
  }

  // with exclusive streams, output goes through the context's writers: an empty line is one newline
  [Fact]
  public void ExclusiveStreamsWriteThroughContext()
  {
    var code = RunHost.Create("print x\nprint");
    var output = new MemoryStream();
    RhinoCode.RunScript(code, new RunContext { OutputStream = output, ExclusiveStreams = true });

    Assert.Equal("x" + Environment.NewLine + Environment.NewLine, Text(output));
  }

  // a param's type round-trips through an archive, by primitive name and by assembly
  [Theory]
  [InlineData(typeof(int))]
  [InlineData(typeof(Uri))]
  public void ParamTypeRoundTrips(Type type)
  {
    var archive = new Dictionary<string, object>();
    new Param("p", type, strict: false).Write(Archive.Writer(archive));

    var param = new Param("other");
    param.Read(Archive.Reader(archive));

    Assert.Equal("p", param.Name);
    Assert.Equal(type, param.ValueType.Type);
    Assert.False(param.IsStrict);
  }
}

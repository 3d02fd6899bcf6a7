/*
 * Supplies the pieces the running tests drive: a line-based script language with its code, runtime
 * and converter, debug controls that replay scripted user actions, a profiler data store, and an
 * inspector that records and can veto runs. RunHost's static constructor registers them once, and
 * touching any RunHost member, even the empty Start, triggers it. A RunCode compiles by splitting
 * its text into lines. Its Execute walks those lines in RunFrame and reports Call, Line, Exception
 * and Return events to any attached tracer.
 */
using System.Globalization;
using System.Reflection;
using System.Text;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.Runtime.Code.Execution.Profiling;
using Rhino.Runtime.Code.Inspection;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;
using Xunit;

namespace Rhino.Runtime.Code.Tests.Running;

// The caller's parts the running tests need, registered once per process under ids of their own:
// a small runnable language, a converter, the one inspector (Host registers the platform).
public static class RunHost
{
  public const string Bang = "#! tests.running.script\n";
  public static readonly Guid IntConverterId = new Guid("6f1c2a4e-4a57-4b0c-9a3e-2f2d3c1b7a11");
  /// <summary>
  /// A second id, so the converter given to the running platform can be told apart from the
  /// globally registered IntConverter.
  /// </summary>
  public static readonly Guid PlatformConverterId = new Guid("0b9d3e5a-7c21-4f4e-8d6b-5a1e2c3f4d70");

  public static RunLanguage Language { get; } = new RunLanguage();
  public static RunInspector Inspector { get; } = new RunInspector();
  public static IntFromTextConverter IntConverter { get; } = new IntFromTextConverter();

  static RunHost()
  {
    Host.Start();
    RhinoCode.Languages.Register(Language, Array.Empty<ILanguageSpecifier>());
    RhinoCode.ParamConverters.Register(IntConverter);
    RhinoCode.Platforms.Register(new TestPlatform("running", new Version(1, 0), new IntFromTextConverter(PlatformConverterId)));
    Rhino.Runtime.Code.Inspection.Inspector.Register(Inspector);
  }

  /// <summary>
  /// Empty on purpose: calling it is enough to run the static constructor.
  /// </summary>
  public static void Start() { }

  /// <summary>
  /// Fails the test if the text did not produce a RunCode.
  /// </summary>
  public static RunCode Create(string body) => Assert.IsType<RunCode>(RhinoCode.CreateCode(Bang + body));
}

// A line language. Statements: `in V`, `set V T [+ T]`, `print [T]`, `out V`, `throw MESSAGE`,
// `def F` ... `end`, `call F`; a term T is a number, a variable or a word. Lines starting with '#' are
// headers. Numbers are longs inside the language; its runtime marshals ints in and out.
public sealed class RunLanguage : Language<RunCode>
{
  /// <summary>
  /// One runtime per language instance, returned on every Runtime call.
  /// </summary>
  readonly RunRuntime _runtime = new RunRuntime();

  public override LanguageIdentity Id { get; } = new LanguageIdentity("Tests Running Script", "tests.running.script", new Version(1, 0));
  public override IEnumerable<IStorageFilter> StorageFilters { get; } = Array.Empty<IStorageFilter>();
  public override IRuntime Runtime => _runtime;

  public override RunCode CreateCode() => new RunCode(this);
  public override LanguageLibrary CreateLibrary(Uri uri) => throw new NotImplementedException();
  public override LanguageSourceLibrary CreateLibrary(string name) => throw new NotImplementedException();
}

public sealed class RunCode : Code
{
  /// <summary>
  /// Keeps the split lines together with the build context they were compiled under, so IsValid can
  /// check both.
  /// </summary>
  sealed class Cache : CompileCache<string[]>
  {
    public Cache(Code code, string[] lines, BuildContext context) : base(code, lines, context) { }
  }

  const string Module = "<module>";

  /// <summary>
  /// _out is set only between BeginStreams and EndStreams, and _tracer only between BeginTrace and
  /// EndTrace.
  /// </summary>
  Cache _cache;
  Stream _out;
  IExecTracer _tracer;

  public RunCode(ILanguage language) : base(language) { }

  /// <summary>
  /// Incremented on each real compile, so tests can tell a cache hit from a rebuild.
  /// </summary>
  public int CompileCount { get; private set; }
  public int ExecThreadId { get; private set; }
  public List<int> ExecutedLines { get; } = new List<int>();

  // frames refer to the code by its uri; a code that was never stored gets one under the runtime base
  public Uri TraceUri => Uri ?? new Uri(RhinoCode.Base, "tests/running/" + Id);

  /// <summary>
  /// Stream.Null stands in when the context has no output stream, so print writes into nothing
  /// instead of failing.
  /// </summary>
  protected override void BeginStreams(RunContext context) => _out = context.OutputStream ?? Stream.Null;
  protected override void EndStreams(ResetStreamPolicy resetPolicy) => _out = null;

  protected override void BeginTrace(IExecTracer tracer) => _tracer = tracer;
  protected override void EndTrace() => _tracer = null;

  public override bool CanCompile => true;
  protected override void Compile(BuildContext context)
  {
    CompileCount++;
    // Trimming '\r' makes CRLF and LF text give the same lines; text line n sits at index n-1.
    _cache = new Cache(this, ((string)Text).Split('\n').Select(l => l.TrimEnd('\r')).ToArray(), context);
  }

  /// <summary>
  /// A missing cache counts as not cached, and ExpireCache forces the next run to compile again.
  /// </summary>
  public override bool IsCached() => _cache?.IsValid(this) == true;
  public override bool IsCached(BuildContext context) => _cache?.IsValid(this, context) == true;
  public override void ExpireCache() => _cache = null;

  public override bool CanRun => true;
  public override bool CanDebug => true;
  public override bool CanProfile => true;

  protected override void Execute(RunContext context)
  {
    // Execute relies on Compile having filled _cache. ExecutedLines is cleared on each run, so it
    // describes the latest run only.
    ExecThreadId = Environment.CurrentManagedThreadId;
    ExecutedLines.Clear();
    var lines = _cache.CachedObject;
    RunFrame(context, lines, Module, 1, 1, lines.Length, new Dictionary<string, object>());
  }

  /// <summary>
  /// first and last are 1-based and inclusive; callLine is the line reported with the Call event.
  /// </summary>
  void RunFrame(RunContext context, string[] lines, string frame, int callLine, int first, int last, Dictionary<string, object> vars)
  {
    Trace(context, ExecEvent.Call, frame, callLine, vars);
    int line = first;
    for (; line <= last; line++)
    {
      // Splits into keyword and rest at the first space. Blank lines and '#' lines are skipped
      // without a trace event.
      var words = lines[line - 1].Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
      if (words.Length == 0 || words[0].StartsWith('#'))
        continue;
      var arg = words.Length > 1 ? words[1] : null;

      // A definition's body is skipped up to its "end", so it runs only through call.
      if (words[0] == "def")
      {
        while (lines[line - 1].Trim() != "end") line++;
        continue;
      }
      // In a called frame, last is the "end" line, so the frame stops there.
      if (words[0] == "end")
        break;

      // The Line event fires before the statement runs, so a pause shows the variables as they
      // were before this line.
      Trace(context, ExecEvent.Line, frame, line, vars);
      ExecutedLines.Add(line);
      try
      {
        switch (words[0])
        {
          case "in": vars[arg] = context.Inputs.Get(arg); break;
          case "out": context.Outputs.Set(arg, vars[arg]); break;
          // A bare print writes an empty line; a term prints through ToString, so an unknown word
          // prints itself.
          case "print": Print(context, arg is null ? null : Term(arg, vars)?.ToString()); break;
          case "throw": throw new InvalidOperationException(arg);
          case "set":
            var parts = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // "set z x + 2" with x = 3 stores 5L. Both terms must be longs or the cast throws
            // InvalidCastException, and any other shape stores just parts[1].
            vars[parts[0]] = parts.Length == 4 && parts[2] == "+"
              ? (long)Term(parts[1], vars) + (long)Term(parts[3], vars)
              : Term(parts[1], vars);
            break;
          case "call":
            int def = Array.FindIndex(lines, l => l.Trim() == "def " + arg) + 1;
            int end = Array.FindIndex(lines, def, l => l.Trim() == "end") + 1;
            RunFrame(context, lines, arg, def, def + 1, end, vars);
            break;
          default: throw new InvalidOperationException($"unknown statement \"{words[0]}\" on line {line}");
        }
      }
      catch (Exception ex) when (ex is not DebugStopException)
      {
        // Each frame on the stack reports Exception and then Return before rethrowing.
        // DebugStopException skips this and passes through untraced.
        Trace(context, ExecEvent.Exception, frame, line, vars, ex);
        Trace(context, ExecEvent.Return, frame, line, vars);
        throw;
      }
    }
    // After a full loop, line is last + 1, so it is capped at last; after "end" it is that line.
    Trace(context, ExecEvent.Return, frame, Math.Min(line, last), vars);
  }

  /// <summary>
  /// A number wins first, then a bound variable, then the word itself: "5" gives 5L, and unbound
  /// "hi" gives "hi".
  /// </summary>
  static object Term(string term, Dictionary<string, object> vars) =>
    long.TryParse(term, out var number) ? number : vars.TryGetValue(term, out var value) ? value : term;

  void Print(RunContext context, string text)
  {
    // With exclusive streams, output goes through the context instead of _out.
    if (context.ExclusiveStreams)
    {
      if (text is null) context.WriteLine();
      else context.WriteLine(text);
      return;
    }
    var bytes = Encoding.UTF8.GetBytes((text ?? string.Empty) + Environment.NewLine);
    _out.Write(bytes, 0, bytes.Length);
  }

  void Trace(RunContext context, ExecEvent execEvent, string frame, int line, Dictionary<string, object> vars, Exception ex = null)
  {
    // No frames are built when no tracer is attached or it cannot trace.
    if (_tracer is null || !_tracer.CanTrace)
      return;

    var id = context.Id;
    var reference = new CodeReference(TraceUri, line);
    var variables = vars.Select(v => new ExecVariable(v.Key, v.Value)).ToArray();
    var threadId = id.GetThreadId();
    // The frame id is derived from the frame name under the run's context id.
    var frameId = id.GetFrameId(frame);
    _tracer.Trace(execEvent switch
    {
      ExecEvent.Call => ExecFrame.OnCall(id, threadId, frameId, reference, variables),
      ExecEvent.Line => ExecFrame.OnLine(id, threadId, frameId, reference, variables),
      ExecEvent.Return => ExecFrame.OnReturn(id, threadId, frameId, reference, variables),
      _ => ExecFrame.OnException(id, threadId, frameId, reference, ex),
    });
  }
}

// The language runtime: numbers are longs inside the language, ints outside.
public sealed class RunRuntime : Rhino.Runtime.Code.Languages.Runtime
{
  public override CultureInfo CurrentCulture { get; set; } = CultureInfo.InvariantCulture;
  public override bool CanMarsh => true;
  public override bool CanMarshLists => false;

  /// <summary>
  /// Ints entering become longs, and longs leaving become ints. The conversion is checked, so
  /// 3000000000 throws OverflowException; any other value passes unchanged.
  /// </summary>
  public override object Marsh(ConvertDirection direction, object data) => (direction, data) switch
  {
    (ConvertDirection.Incoming, int i) => (long)i,
    (ConvertDirection.Outgoing, long l) => checked((int)l),
    _ => data,
  };

  public override string AddPackage(RuntimePackage package) => throw new NotImplementedException();
  public override void Reload() { }
  public override void Reset() { }
  public override IEnumerable<Assembly> GetGeneratedAssemblies() => Array.Empty<Assembly>();
  public override bool Contains(PackageSpec pkgSpec) => false;
  public override IPackage QueryPackage(PackageSpec pkgSpec) => throw new NotImplementedException();
  public override IEnumerable<IPackage> QueryPackages() => Array.Empty<IPackage>();
  public override IEnumerable<IPackage> AddPackages(IEnumerable<PackageSpec> pkgSpecs) => throw new NotImplementedException();
  public override IEnumerable<IPackage> AddPackages(IEnumerable<PackageSpec> pkgSpecs, IProgress<ProgressReport> progress) => throw new NotImplementedException();
  public override IPackage AddPackage(PackageSpec pkgSpec) => throw new NotImplementedException();
  public override IPackage AddPackage(PackageSpec pkgSpec, IProgress<ProgressReport> progress) => throw new NotImplementedException();
  public override IEnumerable<IPackage> RemovePackages(IEnumerable<PackageSpec> pkgSpecs) => throw new NotImplementedException();
  public override IEnumerable<IPackage> RemovePackages(IEnumerable<PackageSpec> pkgSpecs, IProgress<ProgressReport> progress) => throw new NotImplementedException();
  public override IPackage RemovePackage(PackageSpec pkgSpec) => throw new NotImplementedException();
  public override IPackage RemovePackage(PackageSpec pkgSpec, IProgress<ProgressReport> progress) => throw new NotImplementedException();
  public override IParamValueMarshaller CreateListMarshaller() => throw new NotImplementedException();
  public override IParamValueMarshaller CreateListMarshaller(IParamValueConverter itemConverter) => throw new NotImplementedException();
}

public sealed class IntFromTextConverter : ParamValueConverter<int>
{
  public IntFromTextConverter() : this(RunHost.IntConverterId) { }
  public IntFromTextConverter(Guid id) : base(new ParamConverterIdentity(id, "Int From Text", "tests.running.converter")) { }

  /// <summary>
  /// Direction is ignored, and only a string that parses as an int converts: "12" gives 12 and
  /// true, while "x" or a non-string gives false.
  /// </summary>
  public override bool Cast(ConvertDirection direction, object data, out object target)
  {
    target = null;
    if (data is string text && int.TryParse(text, out var value))
      target = value;
    return target is not null;
  }
}

// The UI's part of debugging: each pause records the frame and the watch values, then applies the
// next scripted user action (continue when none is left).
public sealed class RunDebugControls : DebugControls
{
  readonly Queue<Action<RunDebugControls>> _actions;
  DebugAction _next;

  public RunDebugControls(params Action<RunDebugControls>[] actions) => _actions = new Queue<Action<RunDebugControls>>(actions);

  public List<ExecFrame> Pauses { get; } = new List<ExecFrame>();
  public List<Dictionary<string, object>> Watches { get; } = new List<Dictionary<string, object>>();

  public int PausedLine(int index) => Pauses[index].Reference.Position.LineNumber;

  public override DebugAction Pause()
  {
    // Each watch expression is evaluated in the paused frame, and only those that yield a value go
    // into this pause's watch dictionary.
    var frame = Results.CurrentThread.CurrentFrame;
    Pauses.Add(frame);
    var watch = new Dictionary<string, object>();
    foreach (var expression in Expressions)
      if (frame.Evaluate(expression, out var result) && ((ExecVariable)result.Result).TryGetValue(out object value))
        watch[expression.ExpressionString] = value;
    Watches.Add(watch);

    // Continue is set first, so an action that does not call Proceed lets the run go on.
    _next = DebugAction.Continue;
    if (_actions.Count > 0)
      _actions.Dequeue()(this);
    return _next;
  }

  /// <summary>
  /// Sets the action that the current Pause returns.
  /// </summary>
  public override void Proceed(DebugAction action) => _next = action;
}

public sealed class RunProfilerData : ProfilerData
{
  /// <summary>
  /// One list of context ids per Begin; run numbers passed to the getters are 1-based.
  /// </summary>
  readonly List<List<ContextIdentity>> _runs = new List<List<ContextIdentity>>();

  public List<ExecFrame> Frames { get; } = new List<ExecFrame>();
  public bool Recording { get; private set; }

  public override void Begin() { _runs.Add(new List<ContextIdentity>()); Recording = true; }
  public override void BeginContextGroup(ContextIdentity context) { }
  /// <summary>
  /// Adds to the latest run, so Begin must come first.
  /// </summary>
  public override void BeginContext(ContextIdentity context) => _runs[^1].Add(context);
  public override void Trace(ExecFrame frame) => Frames.Add(frame);
  public override void EndContext(ContextIdentity context) { }
  public override void End() => Recording = false;
  /// <summary>
  /// Clears runs and frames but leaves Recording as it was.
  /// </summary>
  public override void Reset() { _runs.Clear(); Frames.Clear(); }

  public override int GetRunCount() => _runs.Count;
  public override ContextIdentity GetLastContext() => _runs[^1].Last();
  public override ContextIdentity GetLastContext(int run) => _runs[run - 1].Last();
  public override IEnumerable<ContextIdentity> GetContexts(int run) => _runs[run - 1];
}

public sealed class RunProfiler : Profiler
{
  public RunProfiler(RunProfilerData data) : base(data) { }
}

// The one inspector of the process: records what it sees; runs of codes in Deny are refused, and so
// are packages whose id starts with Tests.Running.Refused (any other package passes unchanged).
public sealed class RunInspector : Inspector
{
  public RunInspector() : base(new InspectorIdentity("tests.running.inspector")) { }

  public List<(string Event, Code Code, RunContext Context, Exception Error)> Seen { get; } = new();
  public HashSet<Guid> Deny { get; } = new HashSet<Guid>();
  public List<PackageSpec> Packages { get; } = new List<PackageSpec>();

  public IEnumerable<string> EventsOf(Code code)
  {
    // Seen and Packages are locked on every access, and EventsOf copies to an array so the result
    // can be enumerated outside the lock.
    lock (Seen) return Seen.Where(s => s.Code == code).Select(s => s.Event).ToArray();
  }

  public override bool InspectPackage(PackageSpec spec, out PackageSpec overrideSpec)
  {
    lock (Packages) Packages.Add(spec);
    overrideSpec = spec;
    // overrideSpec is always the spec given; only the prefix decides refusal.
    return !spec.Id.StartsWith("Tests.Running.Refused");
  }

  public override bool InspectBefore(Code code, RunContext context)
  {
    lock (Seen) Seen.Add(("before", code, context, null));
    // Returning false refuses the run of any code whose Id is in Deny.
    return !Deny.Contains(code.Id);
  }

  public override void InspectAfter(Code code, RunContext context)
  {
    lock (Seen) Seen.Add(("after", code, context, null));
  }

  public override void InspectException(Code code, RunContext context, Exception ex)
  {
    lock (Seen) Seen.Add(("exception", code, context, ex));
  }
}


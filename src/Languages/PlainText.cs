/*
 * Code type for plain text that cannot compile, run, debug or profile. Every stream, trace,
 * compile and execute hook does nothing, and the cache always reports nothing cached.
 */
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Languages
{
  public class PlainText : Code
  {
    public PlainText(ILanguage lang) : base(lang) { }

    #region Execution
    protected override void BeginStreams(RunContext context) { }
    protected override void EndStreams(ResetStreamPolicy resetPolicy) { }

    protected override void BeginTrace(IExecTracer tracer) { }
    protected override void EndTrace() { }
    #endregion

    #region Compilation

    public override bool CanCompile => false;
    protected override void Compile(BuildContext context) { }

    /// <summary>
    /// Both IsCached forms return false and ExpireCache has nothing to clear, since Compile stores
    /// nothing.
    /// </summary>
    public override bool IsCached() => false;
    public override bool IsCached(BuildContext context) => false;
    public override void ExpireCache() { }

    #endregion

    #region Interpretation

    public override bool CanRun => false;
    public override bool CanDebug => false;
    public override bool CanProfile => false;
    protected override void Execute(RunContext context) { }

    #endregion
  }
}

/*
 * Scopes one run of a Code object. Disposing it ends the run, passing the context when one is
 * held, and then ends the group on the Code.
 */
using System;
using static Rhino.Runtime.Code.RhinoCode;

namespace Rhino.Runtime.Code.Execution
{
  public class RunGroup : IDisposable
  {
    public Code Code { get; }

    public RunContext? Context { get; }

    public bool HasContext { get; }

    public bool IsTracing { get; }

    public RunGroup(Code code)
    {
      Code = code;
    }

    public RunGroup(Code code, RunContext? context)
    {
      Code = code;
      Context = context;
      HasContext = true;
      // Tracing is on for build kinds ordered after Build; the context is dereferenced here, so it
      // must not be null.
      IsTracing = context!.BuildKind > BuildKind.Build;
    }

    protected virtual void End(RunContext? context)
    {
      Code.EndRun(context);
    }

    protected virtual void End()
    {
      Code.EndRun();
    }

    public void Dispose()
    {
      // A group created with a null context ends through the no-context path, even if HasContext
      // is true.
      if (Context == null)
        End();
      else
        End(Context);

      Code.EndRunGroup(this);
      GC.SuppressFinalize(this);
    }
  }
}

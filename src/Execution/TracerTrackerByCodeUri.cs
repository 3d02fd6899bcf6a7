using System;

namespace Rhino.Runtime.Code.Execution
{
  /// <summary>
  /// Represents a tracker for tracking a given Tracer for a Code by its URI. 
  /// It's an implementation of CodeTracerTracker with Uri as key.
  /// </summary>
  public sealed class TracerTrackerByCodeUri : CodeTracerTracker<Uri>
  {
    public override void BeginTrack(Code code, IExecTracer tracer)
    {
      BeginTrack(code.Uri, code, tracer);
    }

    public override void EndTrack(Code code)
    {
      EndTrack(code.Uri);
    }
  }
}

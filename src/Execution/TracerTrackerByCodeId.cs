using System;

namespace Rhino.Runtime.Code.Execution
{
  /// <summary>
  /// Represents a tracker for tracking a given Tracer for a Code by its Id. 
  /// It's an implementation of CodeTracerTracker with Id as key.
  /// </summary>
  public sealed class TracerTrackerByCodeId : CodeTracerTracker<Guid>
  {
    public override void BeginTrack(Code code, IExecTracer tracer)
    {
      BeginTrack(code.Id, code, tracer);
    }

    public override void EndTrack(Code code)
    {
      EndTrack(code.Id);
    }

    public bool TryGetCode(string key, out Code code)
    {
      code = null;
      return Guid.TryParse(key, out var idKey)
        && TryGetCode(idKey, out code);
    }

    public bool TryGetTracer(string key, out IExecTracer tracer)
    {
      tracer = null;
      return Guid.TryParse(key, out var idKey)
        && TryGetTracer(idKey, out tracer);
    }
  }
}

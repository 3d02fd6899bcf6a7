/*
 * Abstract base for sending telemetry actions from a named source, with or without a typed
 * payload.
 */
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Platform {
  public abstract class Telemetry : ITelemetry {
    protected Telemetry() : base() { }

    public abstract void Send(
      string action, string source);

    public abstract void Send<TValue>(
      string action, string source, TValue payload);
  }
}

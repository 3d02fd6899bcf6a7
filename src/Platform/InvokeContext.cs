/*
 * Holds the options and the incoming and outgoing parameter sets for one invocation; only the two
 * parameter sets can be replaced.
 */
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Platform {
  public sealed class InvokeContext {
    public ContextOptions Options { get; } = new ContextOptions();

    public ContextParams Inputs { get; set; } = new ContextParams(ConvertDirection.Incoming);
    public ContextParams Outputs { get; set; } = new ContextParams(ConvertDirection.Outgoing);
  }
}

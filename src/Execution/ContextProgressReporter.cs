/*
 * Abstract base for progress reporting tied to a context; the verbose flag, off by default, passes
 * through to ProgressReporter.
 */
namespace Rhino.Runtime.Code.Execution;

public abstract class ContextProgressReporter : ProgressReporter
{
  protected ContextProgressReporter(bool verbose = false) : base(verbose)
  {
  }
}

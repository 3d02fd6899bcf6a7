/*
 * Abstract base for trackers reporting whether a current execution context exists and which one it
 * is.
 */
namespace Rhino.Runtime.Code.Execution
{
  public abstract class ContextTracker : IContextTracker
  {
    public abstract bool HasContext { get; }

    public abstract ContextIdentity? CurrentContext { get; }
  }
}

/*
 * A set of diagnostic filters whose Add and Remove forward to the base ConcurrentHashSet's
 * LockAndAdd and LockAndRemove.
 */
namespace Rhino.Runtime.Code.Diagnostics
{
  public sealed class DiagnosticFilterSet : ConcurrentHashSet<IDiagnosticFilter>
  {
    public void Add(IDiagnosticFilter filter) => LockAndAdd(filter);

    public void Remove(IDiagnosticFilter filter) => LockAndRemove(filter);
  }
}

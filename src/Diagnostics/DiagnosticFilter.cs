/*
 * Abstract base for diagnostic filters, where each subclass decides in Matches whether a
 * diagnostic passes.
 */
namespace Rhino.Runtime.Code.Diagnostics
{
  /// <summary>
  /// Event to filter out diagnostics from passing messages.
  /// </summary>
  public abstract class DiagnosticFilter : IDiagnosticFilter
  {
    public abstract bool Matches(Diagnostic diagnostic);
  }
}

/*
 * Diagnostic raised when a package spec in code cannot be parsed; it always carries error RCODE001
 * with a fixed message.
 */
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Environments;

/// <summary>
/// Error parsing package spec from code
/// </summary>
public class PackageSpecParseError : Diagnostic
{
  [DataConstructor]
  protected PackageSpecParseError()
  { }

  public PackageSpecParseError(CodeReference reference) : base("RCODE001", DiagnosticSeverity.Error, "Error parsing package spec", reference)
  { }
}

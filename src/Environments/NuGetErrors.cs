/*
 * Builds error diagnostics for NuGet package specs, one for a package not yet installed and one
 * for a spec that fails to parse.
 */
using System;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Text;

namespace Rhino.Runtime.Code.Environments
{
  public class NuGetPackageMissingError : Diagnostic
  {
    public NuGetPackageMissingError(Uri uri, PackageSpec pkgSpec) : base("RCODE005", DiagnosticSeverity.Error, $"Error referencing {pkgSpec}. Package not yet installed.", new CodeReference(uri, TextPosition.Start)) { }
    /// <summary>
    /// Uses the same code and message as the overload above, but locates the error at the given
    /// line instead of TextPosition.Start.
    /// </summary>
    public NuGetPackageMissingError(Uri uri, PackageSpec pkgSpec, int line) : base("RCODE005", DiagnosticSeverity.Error, $"Error referencing {pkgSpec}. Package not yet installed.", new CodeReference(uri, line)) { }
  }

  public class NuGetPackageParseError : Diagnostic
  {
    /// <summary>
    /// Puts only the exception's Message into the diagnostic text and does not keep the exception
    /// itself.
    /// </summary>
    public NuGetPackageParseError(Uri uri, Exception exception, int lineNo) : base("RCODE006", DiagnosticSeverity.Error, $"Error parsing nuget package spec | {exception.Message}", new CodeReference(uri, lineNo)) { }
  }
}

/*
 * Builds error diagnostics for assembly references that fail, each with its own fixed code and
 * Error severity.
 */
using System;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Text;

namespace Rhino.Runtime.Code.Environments
{
  public class AssemblyReferenceMissingError : Diagnostic
  {
    /// <summary>
    /// Locates the error at the spec entry's line number and names the assembly by the path spec's
    /// Id.
    /// </summary>
    public AssemblyReferenceMissingError(Uri uri, AssemblySpecEntry assmSpecEntry, AssemblyPathSpec assmPathSpec) : base("RCODE003", DiagnosticSeverity.Error, $"Error referencing assembly {assmPathSpec.Id}. Assembly not loaded and location or provider is not specified", new CodeReference(uri, assmSpecEntry.LineNumber)) { }
  }

  public class AssemblyReferenceLoadError : Diagnostic
  {
    /// <summary>
    /// Locates the error at TextPosition.Start of the source, since only the assembly path is
    /// given.
    /// </summary>
    public AssemblyReferenceLoadError(Uri uri, string assemblyPath) : base("RCODE004", DiagnosticSeverity.Error, $"Error loading assembly at {assemblyPath}", new CodeReference(uri, TextPosition.Start)) { }
  }
}

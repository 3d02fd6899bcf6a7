/*
 * Declares the four diagnostic severities, each with the lower-case name its EnumValueName
 * attribute gives it, plus two callback delegate types and a single-predicate filter interface.
 */
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Diagnostics
{
    public delegate void DiagnosticFilterSetEventHandler(DiagnosticFilterSet filterSet);
    public delegate void DiagnosticSeverityFilterEventHandler(DiagnosticSeverityFilter filter);

    /// <summary>
    /// No member is 0, so default(DiagnosticSeverity) equals none of the four named values.
    /// </summary>
    public enum DiagnosticSeverity
    {
        [EnumValueName("error")]
        Error = 1,
        [EnumValueName("warning")]
        Warning = 2,
        [EnumValueName("info")]
        Info = 3,
        [EnumValueName("hint")]
        Hint = 4
    }

    public interface IDiagnosticFilter
    {
        bool Matches(Diagnostic diagnostic);
    }
}

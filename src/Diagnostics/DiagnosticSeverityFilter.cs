/*
 * Lets diagnostics through by severity. Every flag starts as true, and the options constructor
 * takes each flag from DiagnoseOptions, keeping the default wherever the option is null.
 */
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Languages;

namespace Rhino.Runtime.Code.Diagnostics
{
    public sealed class DiagnosticSeverityFilter : DiagnosticFilter
    {
        public bool Errors { get; set; } = true;
        public bool Warnings { get; set; } = true;
        public bool Infos { get; set; } = true;
        public bool Hints { get; set; } = true;

        public DiagnosticSeverityFilter()
        {
        }

        public DiagnosticSeverityFilter(DiagnoseOptions options)
        {
            Errors = options.Errors ?? Errors;
            Warnings = options.Warnings ?? Warnings;
            Infos = options.Infos ?? Infos;
            Hints = options.Hints ?? Hints;
        }

        /// <summary>
        /// Any severity other than Error, Warning or Info is decided by Hints.
        /// </summary>
        public override bool Matches(Diagnostic diagnostic)
        {
            switch (diagnostic.Severity)
            {
                case DiagnosticSeverity.Error:
                    return Errors;
                case DiagnosticSeverity.Warning:
                    return Warnings;
                case DiagnosticSeverity.Info:
                    return Infos;
                default:
                    return Hints;
            }
        }
    }
}

/*
 * Filters breakpoint sequences by a code's Uri. WhereReferences keeps only reference breakpoints
 * that point at it, while WhereBreaks also keeps every breakpoint of another kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Runtime.Code.Execution.Debugging
{
    public static class DebugBreakpointExtensions
    {
        public static IEnumerable<CodeReferenceBreakpoint> WhereReferences(
            this IEnumerable<DebugBreakpoint> breakpoints, ICode code)
        {
            return breakpoints.WhereReferences(code.Uri);
        }

        public static IEnumerable<CodeReferenceBreakpoint> WhereReferences(
            this IEnumerable<DebugBreakpoint> breakpoints, Uri uri)
        {
            return breakpoints.OfType<CodeReferenceBreakpoint>()
                .Where(b => b.Reference.References(uri));
        }

        public static IEnumerable<DebugBreakpoint> WhereBreaks(
            this IEnumerable<DebugBreakpoint> breakpoints, ICode code)
        {
            // The as-cast gives null for non-reference breakpoints, and the ?? true keeps them
            // whatever the code is.
            return breakpoints.Where(
                b => (b as CodeReferenceBreakpoint)?.Reference.References(code.Uri) ?? true);
        }
    }
}

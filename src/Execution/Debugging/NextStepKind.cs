/*
 * Where a debugger pauses next: not at all, at the next trace, at the next breakpoint, or at the
 * same, an outer or an inner stack level.
 */
using Rhino.Runtime.Code.Display;

namespace Rhino.Runtime.Code.Execution.Debugging
{
    public enum NextStepKind
    {
        DoNotPause = 0,
        PauseOnNextTrace = 1,
        PauseOnNextBreakpoint = 2,
        PauseOnSameStackLevel = 3,
        PauseOnOutrStackLevel = 4,
        PauseOnInnrStackLevel = 5
    }
}

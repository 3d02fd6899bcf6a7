/*
 * A handler type that receives the DebugBreakpointSet that changed.
 */
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Execution.Debugging
{
    public delegate void DebugBreakpointCollectionChangedEventHandler(DebugBreakpointSet breakpoints);
}

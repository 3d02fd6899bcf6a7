/*
 * The actions a debugger can take at a pause: continue, step over, step in, step out, disconnect
 * or stop.
 */
using System.Runtime.CompilerServices;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Text;
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Execution.Debugging
{
    public enum DebugAction
    {
        Continue = 0,

        StepOver = 1,
        StepIn = 2,
        StepOut = 3,

        Disconnect = 4,
        Stop = 5
    }
}

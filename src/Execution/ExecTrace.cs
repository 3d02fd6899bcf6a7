/*
 * Enums that describe traced execution: the event kind of a frame, the state of the frame stack,
 * and the attributes and kinds of variables.
 */
using Rhino.Runtime.Code.Display;
using System;

namespace Rhino.Runtime.Code.Execution
{
    public enum ExecEvent
    {
        Call = 0,
        Line = 1,
        Return = 2,
        Exception = 3,
        Unknown = 4
    }

    public enum ExecFrameStackState
    {
        Empty = 0,
        HasFrames = 1,
        Returning = 2,
        Errored = 3
    }

    /// <summary>
    /// The values are bit positions, so Static | Private is 5, and Empty is 0.
    /// </summary>
    public enum ExecVariableAttribute
    {
        Empty = 0,

        Static = 1 << 0,
        ReadOnly = 1 << 1,
        Private = 1 << 2
    }

    public enum ExecVariableKind
    {
        ModuleVariable = 0,

        FrameVariable = 1,
        Element = 2,

        MemberField = 3,
        MemberProperty = 4,
    }
}

/*
 * Whether a tracer is attached, detached, or in an unknown state.
 */
namespace Rhino.Runtime.Code.Execution
{
    public enum TracerState
    {
        Attached = 0,
        Detached = 1,
        Unknown = 2
    }
}

namespace Rhino.Runtime.Code.Execution
{
    public enum ResetStreamPolicy
    {
        ResetToPlatformStream = 0, // reset to the platform stream
        ResetToStandardStream = 1, // reset to the standard streams
        ResetToPreviousStream = 2 // restore previous stream
    }
}

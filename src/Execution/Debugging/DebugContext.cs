/*
 * Provides a run context built with BuildKind.Debug that keeps debug stops out of exception
 * output. TryWriteException returns false for a DebugStopException without passing it to the base,
 * and defers to the base for any other exception. Each constructor only forwards a name or
 * identity and the stream flags.
 */
using System;

namespace Rhino.Runtime.Code.Execution.Debugging
{
    /// <summary>
    /// Provides state memory for the debugging of a specific code.
    /// </summary>
    public class DebugContext : RunContext
    {
        public override bool TryWriteException(Exception exception)
        {
            if (exception is DebugStopException) return false;
            return base.TryWriteException(exception);
        }

        public DebugContext(bool defaultOutputStream = false, bool defaultErrorStream = false)
            : base(BuildKind.Debug, defaultOutputStream, defaultErrorStream) { }
        public DebugContext(string name, bool defaultOutputStream = false, bool defaultErrorStream = false)
            : base(BuildKind.Debug, name, defaultOutputStream, defaultErrorStream) { }
        public DebugContext(ContextIdentity contextId, bool defaultOutputStream = false, bool defaultErrorStream = false)
            : base(BuildKind.Debug, contextId, defaultOutputStream, defaultErrorStream) { }
    }
}

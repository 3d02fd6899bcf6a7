/*
 * Identifies a debug thread by pairing a context identity with an execution thread id. Equality
 * needs both to match, while the hash uses only the thread id, so equal values always hash alike.
 */
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Execution.Debugging
{
    public sealed class DebugThreadId : System.IEquatable<DebugThreadId>
    {
        public static DebugThreadId Empty { get; } = new DebugThreadId(ContextIdentity.Empty, ExecThreadId.Empty);

        public ContextIdentity Id { get; }
        public ExecThreadId ThreadId { get; }

        public DebugThreadId(ContextIdentity contextId, ExecThreadId threadId)
        {
            Id = contextId;
            ThreadId = threadId;
        }

        public bool Equals(DebugThreadId other)
        {
            if (other == null) return false;
            return Id == other.Id && ThreadId == other.ThreadId;
        }
        public override bool Equals(object obj) => Equals(obj as DebugThreadId);
        public override int GetHashCode() => ThreadId.GetHashCode();
    }
}

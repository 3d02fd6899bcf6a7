/*
 * Exceptions for a context that cannot be started or ended; each one carries the identity of the
 * context involved, and the two sealed subclasses fix the message for their case.
 */
using Rhino.Runtime.Code.Text;

namespace Rhino.Runtime.Code.Execution
{
	public abstract class ContextException : ExecuteException
	{
		public ContextIdentity ContextId { get; }

		public ContextException(ContextIdentity contextId, string message)
			: base(message)
		{
			ContextId = contextId;
		}
	}

	public sealed class ExclusiveContextException : ContextException
	{
		public ExclusiveContextException(ContextIdentity contextId)
			: base(contextId, "Starting a new context is not allowed") { }
	}

	public sealed class PrivateContextException : ContextException
	{
		public PrivateContextException(ContextIdentity contextId)
			: base(contextId, "Can not end a context that was not started by this thread") { }
	}
}

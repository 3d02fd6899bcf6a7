/*
 * Raised when a run group with the same context identity has already started; the message and the
 * properties record the build kind and the identity.
 */
using System;

namespace Rhino.Runtime.Code.Execution
{
	/// <summary>
	/// Duplicate named run group exception
	/// </summary>
	public class RunGroupExistsException : ExecuteException
	{
		public BuildKind BuildKind { get; }
		public ContextIdentity ContextId { get; }
		
		public RunGroupExistsException(BuildKind buildKind, ContextIdentity contextId)
			: base(String.Format("{0} group \"{1}\" has already started", buildKind, contextId))
		{
			BuildKind = buildKind;
			ContextId = contextId;
		}
	}
}

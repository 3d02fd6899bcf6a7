/*
 * Execution error with a fixed message, for code that has no debug controls.
 */
namespace Rhino.Runtime.Code.Execution
{
	public class NoDebugControlsException : ExecuteException
	{
		public NoDebugControlsException()
			: base("Code does not have any debug controls assigned") { }
	}
}

/*
 * Execution error with a fixed message, for code that has no profilers.
 */
namespace Rhino.Runtime.Code.Execution
{
	public class NoProfilerException : ExecuteException
	{
		public NoProfilerException()
			: base("Code does not have any profilers assigned") { }
	}
}

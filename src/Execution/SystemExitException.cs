using System;
using Rhino.Runtime.Code.Text;

namespace Rhino.Runtime.Code.Execution
{
	/// <summary>
	/// SystemExitException should be thrown by the script code when an
	/// intentional exit is to occur. The exit which should only be
	/// thrown by the script will be caught and treated as a non-error.
	/// </summary>
	public sealed class SystemExitException : ExecuteException
	{
		public int ExitCode { get; }

		public SystemExitException(int exitcode)
			: base(String.Format("System Exit Exception ({0})", exitcode)) { ExitCode = exitcode; }

		public SystemExitException(int exitcode, string message)
			: base(message) { ExitCode = exitcode; }

		public SystemExitException(int exitcode, string message, TextPosition position)
			: base(message, position) { ExitCode = exitcode; }
	}
}

using System;
using Rhino.Runtime.Code.Text;

namespace Rhino.Runtime.Code.Execution
{
	/// <summary>
	/// ExitException should be thrown by the script code when a intentional
	/// exit is to occur. This exit which should only be thrown by the
	/// script will be caught and treated as a non-error.
	/// </summary>
	public sealed class ExitException : ExecuteException
	{
		public int ExitCode { get; }

		public ExitException(int exitcode)
			: base(String.Format("Exit Exception ({0})", exitcode)) { ExitCode = exitcode; }

		public ExitException(int exitcode, string message)
			: base(message) { ExitCode = exitcode; }

		public ExitException(int exitcode, string message, TextPosition position)
			: base(message, position) { ExitCode = exitcode; }
	}
}

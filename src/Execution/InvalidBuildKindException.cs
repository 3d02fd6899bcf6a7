/*
 * Reports a build kind mismatch; the message quotes the given kind first, then the expected one.
 */
using System;

namespace Rhino.Runtime.Code.Execution
{
	/// <summary>
	/// Invalid build kind exception.
	/// </summary>
	public class InvalidBuildKindException : ExecuteException
	{
		public InvalidBuildKindException(BuildKind expected, BuildKind given)
			: base(String.Format("\"{0}\" does not match expected kind of \"{1}\"", given, expected)) { }
	}
}

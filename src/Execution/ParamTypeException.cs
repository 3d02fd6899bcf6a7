namespace Rhino.Runtime.Code.Execution
{
	/// <summary>
	/// Exception thrown when param list type signature does not match
	/// </summary>
	public sealed class ParamTypeException : ExecuteException
	{
		public ParamTypeException(string message)
			: base(message) { }
	}
}

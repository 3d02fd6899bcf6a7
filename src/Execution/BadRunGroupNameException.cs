namespace Rhino.Runtime.Code.Execution
{
	/// <summary>
	/// Bad run group exception
	/// </summary>
	public class BadRunGroupNameException : ExecuteException
	{
		public BadRunGroupNameException()
			: base("Invalid run group name") { }
	}
}

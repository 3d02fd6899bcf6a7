namespace Rhino.Runtime.Code.Execution
{
	/// <summary>
	/// Cannot find specified assembly
	/// </summary>
	public class LoadAssemblyException : ExecuteException
	{
		public LoadAssemblyException(string path)
			: base("Assembly does not exist at " + path) { }
	}
}

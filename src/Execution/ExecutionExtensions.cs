using System.Collections.Generic;
using System.Linq;


namespace Rhino.Runtime.Code.Execution
{
  public static class ExecutionExtensions
  {
	  /// <summary>
	  /// Find all assembly references in a collection of references whose path exists.
	  /// </summary>
	  /// <param name="references">A collection of references.</param>
	  /// <returns>A collection of existing assembly references.</returns>
	  public static IEnumerable<CompileReference> GetAssemblies(this IEnumerable<CompileReference> references)
	  {
		  return references.Where(r => r.IsAssembly && r.PathExists);
	  }
  }
}

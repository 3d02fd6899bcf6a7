using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Languages
{
  /// <summary>
  /// Represents a set of language libraries.
  /// </summary>
  public abstract class LanguageLibrarySet : LibrarySet<ILanguageLibrary>
  {
    /// <inheritdoc />
    [DataConstructor]
    protected LanguageLibrarySet() { }
    /// <inheritdoc />
    protected LanguageLibrarySet(IEnumerable<ILanguageLibrary> libraries) : base(libraries) { }

    /// <summary>
    /// Finds a library by name.
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public ILibrary Find(string name) => m_libraries.Where(l => l.Name == name).FirstOrDefault();
    /// <summary>
    /// Finds a library that contains a given code.
    /// </summary>
    /// <param name="code"></param>
    /// <param name="library"></param>
    /// <returns></returns>
    public bool TryFindLibrary(ICode code, out ILanguageLibrary library)
    {
      library = null;
      foreach (var l in m_libraries)
      {
        if (l.ContainsCode(code))
        {
          library = l;
          return true;
        }
      }

      return false;
    }


    /// <summary>
    /// Tries to build the library set and returns a list of build references.
    /// </summary>
    /// <param name="context"></param>
    /// <param name="references"></param>
    /// <param name="diagnosis"></param>
    /// <returns></returns>
    public bool TryBuild(LibraryBuildContext context, out IEnumerable<CompileReference> references, out Diagnosis diagnosis)
    {
      diagnosis = Diagnosis.Empty;
      var refs = new List<CompileReference>();
      var dg = new List<Diagnostic>();

      var result = true;
      foreach (var l in m_libraries)
      {
        if (l.TryBuild(context, out var lassembly, out var ldg))
          refs.Add(lassembly);
        else
        {
          dg.AddRange(ldg);
          result = false;
        }
      }

      if (!result)
        diagnosis = new Diagnosis(dg);

      references = refs;
      return result;
    }
    /// <summary>
    /// Builds the library set and returns a list of build references.
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    public IEnumerable<CompileReference> Build(LibraryBuildContext context)
    {
      foreach (var l in m_libraries)
        yield return l.Build(context);
    }
  }
}

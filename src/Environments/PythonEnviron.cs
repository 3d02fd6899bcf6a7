/*
 * Base for Python environments, exposing search paths that subclasses fill through the protected
 * list.
 */
namespace Rhino.Runtime.Code.Environments;

using System.Collections.Generic;

public abstract class PythonEnviron : Environ<IPackage>
{
  protected List<string> m_searchPaths = new List<string>();

  public virtual IEnumerable<string> SearchPaths => m_searchPaths;
}

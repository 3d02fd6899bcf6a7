/*
 * Gives one typed shelf of project path and code objects, and exposes the same data through the
 * untyped IProjectShelf interface.
 */
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Serialization;
using System.Collections.Generic;

namespace Rhino.Runtime.Code.Projects
{
  /// <summary>
  /// The type arguments are passed to LibraryShelf in the opposite order, as path first and code
  /// second.
  /// </summary>
  public class ProjectShelf<TCode, TPath> : LibraryShelf<TPath, TCode>, IProjectShelf
    where TCode : ProjectCode
    where TPath : ProjectPath
  {
    /// <inheritdoc cref="LibraryShelf{TPath, TCode}.LibraryShelf(TPath, IEnumerable{TPath}, IEnumerable{TCode})"/>
    public ProjectShelf(TPath path, IEnumerable<TPath> paths, IEnumerable<TCode> codes) : base(path, paths, codes) { }

    ProjectPath IProjectShelf.Path => Path;

    /// <summary>
    /// This conversion compiles because TPath is constrained to the ProjectPath class, so
    /// IEnumerable&lt;T&gt; covariance applies.
    /// </summary>
    IEnumerable<ProjectPath> IProjectShelf.GetPaths() => Paths;

    IEnumerable<ProjectCode> IProjectShelf.GetCodes() => Codes;
  }
}

using System;

namespace Rhino.Runtime.Code.Projects
{
  /// <summary>
  /// The exception that is thrown when a project fails to build.
  /// </summary>
  public class ProjectBuildException : ProjectException
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ProjectBuildException" /> class.
    /// </summary>
    public ProjectBuildException() : base() { }

    /// <summary>
    /// Initializes a new instance of the <see cref="ProjectBuildException" /> class, specifying a
    /// message that describes the error.
    /// </summary>
    /// <param name="message">The message.</param>
    public ProjectBuildException(string message) : base(message) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="ProjectBuildException" /> class, specifying a message that
    /// describes the error and an inner exception that is the cause of exception.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <param name="inner">The inner exception.</param>
    public ProjectBuildException(string message, Exception inner) : base(message, inner) { }
  }
}

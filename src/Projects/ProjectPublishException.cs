using System;

namespace Rhino.Runtime.Code.Projects
{
  /// <summary>
  /// The exception that is thrown when a project fails to publish.
  /// </summary>
  public class ProjectPublishException : ProjectException
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ProjectPublishException" /> class.
    /// </summary>
    public ProjectPublishException() : base() { }

    /// <summary>
    /// Initializes a new instance of the <see cref="ProjectPublishException" /> class, specifying a
    /// message that describes the error.
    /// </summary>
    /// <param name="message">The message.</param>
    public ProjectPublishException(string message) : base(message) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="ProjectPublishException" /> class, specifying a message that
    /// describes the error and an inner exception that is the cause of exception.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <param name="inner">The inner exception.</param>
    public ProjectPublishException(string message, Exception inner) : base(message, inner) { }
  }
}

using Rhino.Runtime.Code.Languages;
using System;

namespace Rhino.Runtime.Code.Projects
{
  /// <summary>
  /// The base class of the exception that is thrown for errors related to
  /// code projects.
  /// </summary>
  public class ProjectException : LibraryException
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ProjectException" /> class.
    /// </summary>
    public ProjectException() : base() { }

    /// <summary>
    /// Initializes a new instance of the <see cref="ProjectException" /> class, specifying a
    /// message that describes the error.
    /// </summary>
    /// <param name="message">The message.</param>
    public ProjectException(string message) : base(message) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="ProjectException" /> class, specifying a message that
    /// describes the error and an inner exception that is the cause of exception.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <param name="inner">The inner exception.</param>
    public ProjectException(string message, Exception inner) : base(message, inner) { }
  }
}

/*
 * Exception types for the code library. Each one builds a fixed message from its constructor
 * argument, so callers pass only the value that failed and never a message. The two bases,
 * CodeException and LibraryException, let callers catch a whole family of errors at once.
 */
using System;


namespace Rhino.Runtime.Code
{
  /// <summary>
  /// Thrown when an argument has the wrong runtime type, for example "path must be of type
  /// Rhino.Runtime.Code.LibraryPath".
  /// </summary>
  public class ArgumentTypeException : ArgumentException
  {
    public ArgumentTypeException(string name, Type type)
      : base(string.Format("{0} must be of type {1}", name, type))
    { }
  }

  public class CodeException : Exception
  {
    public CodeException() { }
    public CodeException(string message) : base(message) { }
    public CodeException(string message, Exception inner) : base(message, inner) { }
  }

  public class CodeLanguageNotFoundException : CodeException
  {
    public CodeLanguageNotFoundException(ICode code) : base(String.Format("Can not determine language for {0}", code)) { }
  }

  /// <summary>
  /// Derives from LibraryException, which is declared further down, so a catch for LibraryException
  /// also takes this.
  /// </summary>
  public class LibraryCodeExistsException : LibraryException
  {
    public LibraryCodeExistsException(ICode code) : base(string.Format("Code {0} already exists", code)) { }
  }

  public class LibraryCodeMissingException : LibraryException
  {
    /// <summary>
    /// The message quotes the id, formatted by Guid's default string form.
    /// </summary>
    public LibraryCodeMissingException(Guid id) : base(string.Format("Code with id \"{0}\" does not exist", id)) { }
  }

  public class LibraryException : Exception
  {
    public LibraryException() { }
    public LibraryException(string message) : base(message) { }
    public LibraryException(string message, Exception inner) : base(message, inner) { }
  }

  public class MissingCodeUriException : CodeException
  {
    public MissingCodeUriException() : base("Code does not have uri") { }
  }

  public class NotPermittedException : Exception
  {
    public NotPermittedException() { }
    public NotPermittedException(string message) : base(message) { }
    public NotPermittedException(string message, Exception inner) : base(message, inner) { }
  }
}

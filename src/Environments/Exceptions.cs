/*
 * Defines the exception hierarchy for environ failures: a base EnvironException and two
 * subclasses, one for a missing environ and one that carries the corrupt IEnviron itself.
 */
using System;

namespace Rhino.Runtime.Code.Environments
{
  public class EnvironException : Exception
  {
    public EnvironException() { }

    public EnvironException(string message) : base(message) { }

    public EnvironException(string message, Exception inner) : base(message, inner) { }
  }

  /// <summary>
  /// Thrown if the <see cref="IEnviron" /> doesn't exist.
  /// </summary>
  public class EnvironMissingException : EnvironException
  {
    public EnvironMissingException() { }

    public EnvironMissingException(string message) : base(message) { }

    public EnvironMissingException(string message, Exception inner) : base(message, inner) { }
  }

  /// <summary>
  /// Thrown when the <see cref="IEnviron" /> is corrupt.
  /// </summary>
  public class CorruptEnvironException : EnvironException
  {
    #region Properties

    /// <summary>
    /// Never null after construction, because every constructor rejects a null environ.
    /// </summary>
    public IEnviron CorruptEnviron { get; }

    #endregion Properties

    #region Constructors

    /// <summary>
    /// Reads environ.Id while building the default message, so a null environ throws
    /// NullReferenceException here rather than the ArgumentNullException of the chained
    /// constructor.
    /// </summary>
    public CorruptEnvironException(IEnviron environ)
      : this(environ, $"Environment \"{environ.Id}\" is corrupted")
    { }

    public CorruptEnvironException(IEnviron environ, string message)
      : base(message)
    {
      // Throws ArgumentNullException for a null environ, after the base constructor has already
      // taken the message.
      CorruptEnviron =
        environ ?? throw new ArgumentNullException(nameof(environ));
    }

    public CorruptEnvironException(IEnviron environ, string message, Exception inner)
      : base(message, inner)
    {
      CorruptEnviron =
        environ ?? throw new ArgumentNullException(nameof(environ));
    }

    #endregion Constructors
  }
}

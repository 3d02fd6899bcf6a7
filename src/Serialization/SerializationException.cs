using System;

namespace Rhino.Runtime.Code.Serialization
{
  /// <summary>
  /// Exception which occurs when there is a problem serializing data
  /// </summary>
  public class SerializationException : Exception
  {
    /// <summary>
    /// Construct exception
    /// </summary>
    public SerializationException() : base() { }
    /// <summary>
    /// Construct exception on the basis of a message
    /// </summary>
    public SerializationException(string message) : base(message) { }
    /// <summary>
    /// Construct exception on the basis of a message
    /// </summary>
    public SerializationException(string message, Exception inner) : base(message, inner) { }
  }
}

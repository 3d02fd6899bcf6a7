/*
 * Carries an exception's identity, message and description as three strings, taken either from
 * explicit values or from a .NET exception's type name, message and stack trace, and compares
 * instances by all three.
 */
using System;

namespace Rhino.Runtime.Code.Execution
{
  public class ExecException : IEquatable<ExecException>
  {
    public static ExecException Empty { get; } = new ExecException();

    public string Id { get; } = string.Empty;

    public string Message { get; } = string.Empty;

    public string Description { get; } = string.Empty;

    private ExecException() { }

    public ExecException(string name, string message, string description)
    {
      Id = name;
      Message = message;
      Description = description;
    }

    public ExecException(Exception exception)
    {
      Id = exception.GetType().FullName;
      Message = exception.Message;
      Description = exception.StackTrace;
    }

    public bool Equals(ExecException other)
    {
      if (other == null)
        return false;

      return Id == other.Id && Message == other.Message && Description == other.Description;
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as ExecException);
    }

    public override int GetHashCode()
    {
      // Hashing only Id stays consistent with Equals, since any two equal instances share the same
      // Id.
      return Id.GetHashCode();
    }
  }
}

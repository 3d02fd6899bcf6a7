/*
 * Exception raised for inspector failures, such as a second registration within one process, with
 * the three standard constructors.
 */
using System;

#nullable enable

namespace Rhino.Runtime.Code.Inspection;

public class InspectorException : Exception
{
  public InspectorException()
  : base()
  {
  }

  public InspectorException(string message)
  : base(message)
  {
  }

  public InspectorException(string message, Exception inner)
  : base(message, inner)
  {
  }
}

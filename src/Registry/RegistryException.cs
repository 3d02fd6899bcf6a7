/*
 * Base exception for registry failures, with an optional message and inner exception.
 */
using System;

namespace Rhino.Runtime.Code.Registry
{
  public class RegistryException : Exception
  {
    public RegistryException()
    {
    }

    public RegistryException(string message)
      : base(message)
    {
    }

    public RegistryException(string message, Exception inner)
      : base(message, inner)
    {
    }
  }
}

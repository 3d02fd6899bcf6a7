/*
 * Exceptions for trace results: TraceResultException is the common base, and MissingRunException
 * reports a run index absent from the results, so run 3 gives the message "Run 3 does not exist in
 * results".
 */
using System;

namespace Rhino.Runtime.Code.Execution
{
  public class TraceResultException : Exception
  {
    #region Construction

    public TraceResultException()
    { }

    public TraceResultException(string message)
      : base(message)
    { }

    public TraceResultException(string message, Exception inner)
      : base(message, inner)
    { }

    #endregion
  }

  public class MissingRunException : TraceResultException
  {
    public MissingRunException(int run)
      :base($"Run {run} does not exist in results")
    {
    }
  }
}

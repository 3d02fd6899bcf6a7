/*
 * Signals a stopped debug session, and offers a helper that finds such an exception inside a
 * wrapped one. TryFindIn checks the exception itself, then each inner exception of an
 * AggregateException depth first, and otherwise follows the single InnerException chain. It
 * returns the first match. For example, a DebugStopException wrapped in another exception, inside
 * an aggregate, is found by recursing into the aggregate's entry and then its InnerException.
 */
using System;

namespace Rhino.Runtime.Code.Execution.Debugging
{
    public class DebugStopException : ExecuteException
    {
        public DebugStopException() : base("Debug Stopped") { }

        public static bool TryFindIn(Exception exception, out DebugStopException debugStopException)
        {
            debugStopException = null;
            if (exception is DebugStopException debugStopException0)
            {
                debugStopException = debugStopException0;
                return true;
            }
            
            if(exception is AggregateException aggregationException)
            {
                foreach(var innerException in aggregationException.InnerExceptions)
                {
                    if (TryFindIn(innerException, out DebugStopException aggregatedDebugStopException))
                    {
                        debugStopException = aggregatedDebugStopException;
                        return true;
                    }
                }
                // An aggregate's InnerException is among its InnerExceptions, so the search ends
                // here rather than following it again.
                return false;
            }

            if (exception.InnerException != null)
            {
                if(TryFindIn(exception.InnerException, out DebugStopException innerDebugStopException0))
                {
                    debugStopException = innerDebugStopException0;
                    return true;
                }
            }

            return false;
        }
    }
}

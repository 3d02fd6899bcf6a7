/*
 * Declares debug results recorded per run, per context and per thread: the run count, the contexts
 * seen and the current one, and threads, which can be filtered by run and by context.
 */
using System.Collections.Generic;
using System.Dynamic;
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Execution.Debugging
{
    public delegate void DebugExpressionSetChangedEventHandler(DebugExpressionSet expressions);

    public interface IDebugData : IExecTracerResults
    {
        /// <summary>
        /// This and the run-indexed context members repeat members of IExecTracerResults, so one
        /// implementation serves both interfaces.
        /// </summary>
        int GetRunCount();

        int ContextCount { get; }
        ContextIdentity CurrentContext { get; }

        ContextIdentity GetLastContext();
        ContextIdentity GetLastContext(int run);

        IEnumerable<ContextIdentity> GetContexts();
        IEnumerable<ContextIdentity> GetContexts(int run);

        bool IsRunning(ContextIdentity contextId);

        int ThreadCount { get; }

        ExecThread CurrentThread { get; }

        IEnumerable<ExecThread> GetThreads();

        IEnumerable<ExecThread> GetThreads(int run);
        IEnumerable<ExecThread> GetThreads(int run, ContextIdentity contextId);
    }
}

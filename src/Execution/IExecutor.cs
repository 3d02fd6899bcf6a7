/*
 * Contracts for running Code: an executor runs it with ExecConfigs and reports success as a bool,
 * can restart its runtime, and hands execution events and frames to TraceFunction.
 */
using Rhino.Runtime.Code.Editing;

namespace Rhino.Runtime.Code.Execution
{
    public enum ExecResult
    {
        Success,
        RuntimeBusy,
        SaveError,
        ExecError
    }

    public interface IExecutor
    {
        TraceFunctionDelegate TraceFunction { get; set; }

        bool Execute(ExecConfigs configs, Code code);

        /// <summary>
        /// Restart runtime environment
        /// </summary>
        bool Restart();
    }

    public interface IExecutor<TCode> : IExecutor where TCode : Code
    {
        bool Execute(ExecConfigs configs, TCode code);
    }

    public delegate void TraceFunctionDelegate(ExecEvent execEvent, ExecFrame execFrame);
}

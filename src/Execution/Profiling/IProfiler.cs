/*
 * A tracer for profiling that exposes its results and raises Updated and Resetted; Code attaches
 * it on profile runs.
 */
namespace Rhino.Runtime.Code.Execution.Profiling
{
    public delegate void ProfilerEventHandler(IProfiler profiler);

    public interface IProfiler : IExecTracer
    {
        event ProfilerEventHandler Updated;
        event ProfilerEventHandler Resetted;

        IProfileData Results { get; }

        void Reset();
    }
}

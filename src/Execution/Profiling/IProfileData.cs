/*
 * Profiling results read per run; its members repeat those of IExecTracerResults.
 */
using System.Collections.Generic;

namespace Rhino.Runtime.Code.Execution.Profiling
{
    public interface IProfileData : IExecTracerResults
    {
        int GetRunCount();

        ContextIdentity GetLastContext();
        ContextIdentity GetLastContext(int run);

        IEnumerable<ContextIdentity> GetContexts(int run);
    }
}

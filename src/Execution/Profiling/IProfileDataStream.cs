/*
 * A profile result filled in as a run proceeds, with Begin and End around context groups, contexts
 * and traced frames, and a Reset.
 */
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Execution.Profiling
{
    public interface IProfileDataStream : IProfileData, IExecTracerResults
    {
        void Begin();

        void BeginContextGroup(ContextIdentity context);
        void BeginContext(ContextIdentity context);

        void Trace(ExecFrame frame);

        void EndContext(ContextIdentity context);
        void End();
        void Reset();
    }
}

/*
 * Declares tracing contracts. An IExecTracer attaches to a code by Guid, receives ExecFrame traces
 * and brackets runs with context groups and contexts. IExecTracerResults lets results be read per
 * run, and IContextTracker reports the current context.
 */
using System;
using Rhino.Runtime.Code.Display;

namespace Rhino.Runtime.Code.Execution
{
    public delegate void ExecTracerAttachedEventHandler(Guid id, IExecTracer tracer);
    public delegate void ExecTracerEventHandler(IExecTracer tracer);

    public interface IContextTracker
    {
        bool HasContext { get; }
        ContextIdentity CurrentContext { get; }
    }

    public interface IExecTracerResults
    {
        int GetRunCount();

        ContextIdentity GetLastContext();
        ContextIdentity GetLastContext(int run);

        IEnumerable<ContextIdentity> GetContexts(int run);
    }

    public interface IExecTracer
    {
        event ExecTracerAttachedEventHandler Attached;
        event ExecTracerEventHandler Detached;

        bool CanTrace { get; }
        TracerState TracerState { get; }

        /// <summary>
        /// Code calls Attach with its own Id, then BeginContextGroup and BeginContext with the
        /// run's context id; when ending it calls EndContext and then Detach.
        /// </summary>
        void Attach(Guid id);
        void Detach();

        void Trace(ExecFrame frame);

        void BeginContextGroup(ContextIdentity context);
        void BeginContext(ContextIdentity context);
        void EndContext(ContextIdentity context);
    }
}

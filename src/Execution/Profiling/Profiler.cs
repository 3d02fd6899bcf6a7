/*
 * Base profiler that forwards execution frames and context markers into a ProfilerData recorder
 * and tracks whether it is attached. Attach begins the recording and Detach ends it, each only on
 * a real state change, and each raises its event. Trace records a frame under a lock and raises
 * Updated, and Reset clears the results only while detached.
 */
using System;

namespace Rhino.Runtime.Code.Execution.Profiling
{
  public abstract class Profiler : IProfiler
  {
    #region Properties
    public bool CanTrace { get; protected set; } = true;
    
    public TracerState TracerState { get; protected set; } = TracerState.Detached;

    #endregion

    #region Fields
    protected ProfilerData m_dataStream;
    /// <summary>
    /// Serializes Trace calls, so frames from several threads reach the data stream one at a time
    /// and Updated fires after each frame; Attach, Detach, Reset and the context calls do not take
    /// this lock.
    /// </summary>
    protected readonly object m_profilerLock = new object();
    #endregion 

    #region Construction

    protected Profiler(ProfilerData dataStream)
    {
      m_dataStream = dataStream;
    }

    #endregion

    #region Events
    public event ExecTracerAttachedEventHandler Attached;
    public event ExecTracerEventHandler Detached;
    #endregion

    #region Interface

    public void Trace(ExecFrame frame)
    {
      lock (m_profilerLock)
      {
        m_dataStream.Trace(frame);

        Updated?.Invoke(this);
      }
    }

    public void Attach(Guid id)
    {
      // A repeated Attach while already attached does nothing, so Begin runs on the data stream
      // once per session.
      if (TracerState.Attached != TracerState)
      {
        m_dataStream.Begin();
        TracerState = TracerState.Attached;
        Attached?.Invoke(id, this);
      }
    }

    public void Detach()
    {
      // Detach is likewise ignored when already detached, so End on the data stream pairs with a
      // single Begin.
      if (TracerState.Detached != TracerState)
      {
        m_dataStream.End();
        TracerState = TracerState.Detached;
        Detached?.Invoke(this);
      }
    }

    #region ContextTrace

    public void BeginContextGroup(ContextIdentity contextId)
    {
      m_dataStream.BeginContextGroup(contextId);
    }

    public void BeginContext(ContextIdentity contextId)
    {
      m_dataStream.BeginContext(contextId);
    }

    public void EndContext(ContextIdentity contextId)
    {
      m_dataStream.EndContext(contextId);
    }

    #endregion

    #region Profiling

    public event ProfilerEventHandler Updated;
    public event ProfilerEventHandler Resetted;
    public IProfileData Results => m_dataStream;

    public void Reset()
    {
      // Reset is ignored while attached, so a recording in progress is never cleared.
      if (TracerState.Detached == TracerState)
      {
        m_dataStream.Reset();
        
        Resetted?.Invoke(this);
      }
    }

    #endregion

    #endregion
  }
}

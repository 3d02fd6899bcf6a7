/*
 * Holds a fixed snapshot of a thread's frames, with index 0 as the current frame, and derives a
 * summary state from that top frame when it is built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Runtime.Code.Execution
{
  public class ExecFrameStack : IEnumerable<ExecFrame>
  {
    public static ExecFrameStack Empty { get; } = new ExecFrameStack();

    public int Length { get; }
    public ExecFrameStackState State { get; }

    /// <summary>
    /// Copied from the input at construction, so later changes to the source sequence do not affect
    /// the stack.
    /// </summary>
    protected readonly ExecFrame[] m_frames;

    private ExecFrameStack()
    {
      m_frames = Array.Empty<ExecFrame>();
    }

    public ExecFrameStack(IEnumerable<ExecFrame> frames)
    {
      m_frames = frames.ToArray();
      Length = m_frames.Length;
      State = GetState();
    }

    public bool TryPeek(out ExecFrame frame)
    {
      frame = null;
      if (m_frames.Length > 0)
      {
        frame = m_frames[0];
        return true;
      }
      return false;
    }

    /// <summary>
    /// Only the top frame is read. An exception there gives Errored at any depth, and a return
    /// gives Returning only when it is the last frame; a return with two frames still gives
    /// HasFrames. Anything else gives HasFrames, and no frames gives Empty.
    /// </summary>
    private ExecFrameStackState GetState()
    {
      if (m_frames.Length > 0)
      {
        switch (m_frames[0].Event)
        {
          case ExecEvent.Return when m_frames.Length == 1:
            return ExecFrameStackState.Returning;
          case ExecEvent.Exception:
            return ExecFrameStackState.Errored;
          default:
            return ExecFrameStackState.HasFrames;
        }
      }
      return ExecFrameStackState.Empty;
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public IEnumerator<ExecFrame> GetEnumerator()
    {
      foreach (ExecFrame frame in m_frames)
      {
        yield return frame;
      }
    }
  }
}

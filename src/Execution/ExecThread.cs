/*
 * Pairs a thread id with its frame stack and exposes the stack's top frame as the current frame;
 * threads compare and hash by id only.
 */
using System;
using System.Collections.Generic;

namespace Rhino.Runtime.Code.Execution
{
  public class ExecThread : IEquatable<ExecThread>
  {
    public ExecThreadId Id { get; } = ExecThreadId.Empty;
    public ExecFrameStack Frames { get; } = ExecFrameStack.Empty;
    public ExecFrame CurrentFrame { get; } = ExecFrame.Empty;

    public static ExecThread Empty { get; } = new ExecThread();

    private ExecThread()
    {
    }

    public ExecThread(ExecThreadId id, IEnumerable<ExecFrame> frames)
    {
      Id = id;
      Frames = new ExecFrameStack(frames);
      // With no frames, CurrentFrame keeps ExecFrame.Empty instead of becoming null.
      if (Frames.TryPeek(out ExecFrame frame))
        CurrentFrame = frame;
    }

    public bool Equals(ExecThread other)
    {
      if (other is null)
        return false;

      return Id.Equals(other.Id);
    }

    public override bool Equals(object obj) => Equals(obj as ExecThread);

    public override int GetHashCode() => Id.GetHashCode();
  }
}

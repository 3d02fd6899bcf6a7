/*
 * Tracks, for one debug thread, the latest frame events and which frames the debugger should pause
 * at next. Each of OnCall, OnLine, OnException and OnReturn accepts only its own event kind.
 * OnCall always pushes. The other handlers replace the top entry when it comes from the same
 * context, thread and code URI, and for lines the same frame id; otherwise they push on top. Each
 * handler also resets the pause stack to the frames to stop at, which callers drain with
 * TryGetNextPauseFrame, newest first.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Runtime.Code.Execution.Debugging
{
    public sealed class DebugThreadEventStack : IEnumerable<ExecFrame>
    {
        #region Private Fields

            /// <summary>
            /// Initial capacities only; both stacks grow as needed.
            /// </summary>
            private const int STACK_INIT_CAPACITY = 32;
            private readonly Stack<ExecFrame> _eventStack
            = new Stack<ExecFrame>(STACK_INIT_CAPACITY);

            private const int FRAME_STACK_INIT_CAPACITY = 2;
            /// <summary>
            /// Every handler clears this stack, except OnReturn on an empty event stack, so it only
            /// holds frames queued by the latest event.
            /// </summary>
            private readonly Stack<ExecFrame> _pauseStack
            = new Stack<ExecFrame>(FRAME_STACK_INIT_CAPACITY);

        #endregion

        public DebugThreadEventStack() { }

        #region Public Properties

            public int EventDepth => _eventStack.Count;

            /// <summary>
            /// Pops last-in-first-out, so a Return that OnLine queues after its Line frame is
            /// handed out first.
            /// </summary>
            public bool TryGetNextPauseFrame(out ExecFrame frame)
            {
                frame = null;
                if (_pauseStack.Count > 0)
                {
                    frame = _pauseStack.Pop();
                    return true;
                }
                return false;
            }

        #endregion

        /// <summary>
        /// Substitutes head for the top entry. For example, with events [Line B on top, Call A],
        /// head H yields H, then Call A.
        /// </summary>
        public IEnumerable<ExecFrame> GetFramesWithHead(ExecFrame head)
        {
            yield return head;
            if (_eventStack.Count >= 1)
                foreach (var frame in _eventStack.Skip(1))
                    yield return frame;
        }

        #region Process Frame Events

            public bool OnCall(ExecFrame frame)
            {
                if (frame.Event != ExecEvent.Call)
                    throw new System.ArgumentException($"{frame} event must be {ExecEvent.Call}");

                // Discards a Return or Exception left on top by the previous event, so it is not
                // kept beneath the new call.
                _ = TryPopReturnOrExceptionFrame(out ExecFrame _);
                _pauseStack.Clear();
                _pauseStack.Push(frame);
                _eventStack.Push(frame);
                return true;
            }
            public bool OnLine(ExecFrame frame, out bool hasPopped, out ExecFrame popped)
            {
                if (ExecEvent.Line != frame.Event)
                    throw new System.ArgumentException($"{frame} event must be {ExecEvent.Line}");

                popped = null;
                hasPopped = false;

                var addReturnFrame = false;
                // addReturnFrame is set when the discarded top was a Return from another frame id,
                // for example a Return of frame F followed by a Line of frame G.
                if (TryPopReturnOrExceptionFrame(out ExecFrame lastFrame))
                {
                    if (lastFrame.Event == ExecEvent.Return)
                    {
                        if (lastFrame.FrameId != frame.FrameId)
                        {
                            addReturnFrame = true;
                        }
                    }
                }
                _pauseStack.Clear();
                _pauseStack.Push(frame);

                // After that pop, a top entry with the same context, thread, URI and frame id is
                // replaced by this line. Only in that case is a Return at the replaced entry's
                // reference queued above the Line.
                if (TryPeek(out ExecFrame prevFrame))
                {
                    if (IsSameCodeAndRunAndFrame(prevFrame, frame))
                    {
                        popped = _eventStack.Pop();
                        hasPopped = true;
                        if (addReturnFrame) _pauseStack.Push(frame.TriggerAt(ExecEvent.Return, prevFrame.Reference));
                    }
                }
                // Pushed even when no entry matched, as on the first line of a thread.
                _eventStack.Push(frame);
                return true;
            }
            
            public bool OnException(ExecFrame frame, out bool hasPopped, out ExecFrame popped)
            {
                if (ExecEvent.Exception != frame.Event)
                    throw new System.ArgumentException($"{frame} event must be {ExecEvent.Exception}");

                popped = null;
                hasPopped = false;
                _pauseStack.Clear();

                if (TryPeek(out ExecFrame prevFrame))
                {
                    if (IsSameCodeAndRun(prevFrame, frame))
                    {
                        // A second Exception from the same code and run is ignored: nothing is
                        // pushed, and the already cleared pause stack stays empty.
                        if (prevFrame.Event == ExecEvent.Exception) return false; // Prevent duplicate frames
                        popped = _eventStack.Pop();
                        hasPopped = true;
                    }
                }
                _pauseStack.Push(frame);
                _eventStack.Push(frame);
                return true;
            }
            
            public bool OnReturn(ExecFrame frame, out bool hasPopped, out ExecFrame popped)
            {
                popped = null;
                hasPopped = false;
                if (ExecEvent.Return != frame.Event)
                    throw new System.ArgumentException($"{frame} event must be {ExecEvent.Return}");

                // There is nothing to return from, and the pause stack keeps whatever the previous
                // event left.
                if (EventDepth == 0)
                    return false;
                
                _pauseStack.Clear();
                if(TryPeek(out ExecFrame prevFrame))
                {
                    if (IsSameCodeAndRun(prevFrame, frame))
                    {
                        if (prevFrame.Event == ExecEvent.Exception) // Do not pop previous, queue current
                        {
                            // The Return is queued as a pause but not stacked, so the Exception
                            // entry stays on top and false is returned.
                            _pauseStack.Push(frame);
                            return false;
                        }
                        else if (prevFrame.Event == ExecEvent.Return) // Remove subsequent Return frame(s)
                        {
                            // An earlier Return from the same code is discarded here, so the check
                            // below can replace the entry under it.
                            _ = _eventStack.Pop();
                        }
                    }
                }

                if (TryPeek(out ExecFrame targetFrame))
                {
                    // If the entry now on top comes from the same code and run, the Return
                    // replaces it and reports it through popped. For example, events [Return,
                    // Line] of one URI become [new Return], with the Line popped.
                    if (IsSameCodeAndRun(targetFrame, frame)) // Remove last frame
                    {
                        popped = _eventStack.Pop();
                        hasPopped = true;
                    }
                }
                _pauseStack.Push(frame);
                _eventStack.Push(frame);
                return true;
            }

            /// <summary>
            /// Pops only Exception and Return entries. The peeked frame is still output when it is
            /// kept, but OnLine reads it only when true is returned.
            /// </summary>
            private bool TryPopReturnOrExceptionFrame(out ExecFrame poped)
            {
                if (TryPeek(out poped))
                {
                    if (poped.Event == ExecEvent.Exception || poped.Event == ExecEvent.Return)
                    {
                        _ = _eventStack.Pop();
                        return true;
                    }
                }
                return false;
            }

        #endregion

        #region Private Functions

            /// <summary>
            /// Context, thread and code URI must all match. Frame ids are not compared, so
            /// different frames of one code count as the same.
            /// </summary>
            private bool IsSameCodeAndRun(ExecFrame existing, ExecFrame frame)
            {
                return existing.ContextId == frame.ContextId
                && existing.ThreadId == frame.ThreadId
                && existing.Reference.Uri == frame.Reference.Uri;
            }
            private bool IsSameCodeAndRunAndFrame(ExecFrame existing, ExecFrame frame)
            {
                return IsSameCodeAndRun(existing, frame) && existing.FrameId == frame.FrameId;
            }
        #endregion

        #region Accessors

            public bool TryPeek(out ExecFrame frame)
            {
                frame = default;
                if (_eventStack.Count > 0)
                {
                    frame = _eventStack.Peek();
                    return true;
                }
                return false;
            }

            #region IEnumerable

                IEnumerator IEnumerable.GetEnumerator()
                {
                    return GetEnumerator();
                }
                public IEnumerator<ExecFrame> GetEnumerator()
                {
                    return _eventStack.GetEnumerator();
                }

            #endregion

        #endregion
    }
}

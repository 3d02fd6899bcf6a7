/*
 * Receives execution trace frames, keeps a call stack per context and thread in DebugControlsData,
 * and decides from each thread's stored NextStep whether to pause. On a pause, Trace calls the
 * abstract Pause while still holding the trace lock and turns the returned DebugAction into the
 * thread's next step and a state change. The public action methods only take effect while State is
 * Paused and pass their action to the abstract Proceed, which a subclass implements together with
 * Pause. Attach and Detach bracket a run, and one static lock shared by every instance guards
 * tracing, attaching, detaching and stopping.
 */
using System;
using System.Collections.Generic;

namespace Rhino.Runtime.Code.Execution.Debugging
{
    public abstract class DebugControls : IDebugControls, IExecTracer
    {
        /// <summary>
        /// Static, so every instance shares one lock. Trace holds it through Pause, so Attach or
        /// Detach on another thread waits until the pause is answered. Monitor locks are reentrant,
        /// so DoStop can take the lock again when called from inside Trace on the same thread.
        /// </summary>
        protected static readonly object s_traceLock = new object();

        protected readonly DebugBreakpointSet m_breakpoints = new DebugBreakpointSet();
        protected readonly DebugExpressionSet m_expressions = new DebugExpressionSet();
        protected readonly DebugControlsData m_results = new DebugControlsData();

        /// <summary>
        /// Each thread's step is kept between Trace calls. A thread with no entry is treated as
        /// pausing on the next breakpoint. DoStop clears all entries.
        /// </summary>
        protected readonly Dictionary<DebugThreadId, NextStep> m_threadSteps
            = new Dictionary<DebugThreadId, NextStep>();

        /// <summary>
        /// Holds the contexts the user chose to keep debugging. When the set is empty, any context
        /// may pause. Trace clears it at each pause, and ProceedWith fills it again.
        /// </summary>
        protected readonly HashSet<ContextIdentity> m_contexts
            = new HashSet<ContextIdentity>();

        #region Configure

        /// <summary>
        /// By default the debugger pauses only on uncaught exceptions; ResetPauseOnExceptionPolicy
        /// restores this value.
        /// </summary>
        protected DebugPauseOnExceptionPolicy m_pauseOnExceptionPolicy
            = DebugPauseOnExceptionPolicy.PauseOnUncaught;

        #endregion

        /// <summary>
        /// Attach and the step actions set this to true, Detach sets it to false, and Continue sets
        /// it only when some breakpoint is active. After DoStop it is true only for Stopped.
        /// </summary>
        public bool CanTrace { get; private set; } = true;

        public TracerState TracerState { get; private set; }
            = TracerState.Detached;

        /// <summary>
        /// Starts as Disconnected, so Trace ignores frames until Attach switches to Debugging.
        /// </summary>
        public DebugControlsState State { get; private set; }
            = DebugControlsState.Disconnected;

        #region Attach/Detach

        public event ExecTracerAttachedEventHandler Attached;
        public event ExecTracerEventHandler Detached;

        /// <summary>
        /// Returns early only when TracerState is Unknown. Attaching an already attached tracer
        /// therefore starts a new run: Begin bumps the run id and drops the old thread stacks.
        /// Stored thread steps are not cleared here.
        /// </summary>
        public void Attach(Guid id)
        {
            if (TracerState.Unknown == TracerState)
                return;

            lock (s_traceLock)
            {
                m_results.Begin();
                CanTrace = true;
                TracerState = TracerState.Attached;
                State = DebugControlsState.Debugging;
                OnAttached(id);
            }
        }

        /// <summary>
        /// Does nothing if already detached. Otherwise it turns tracing off and calls DoStop with
        /// Disconnected, which raises Disconnected before Detached unless State was already at or
        /// past Stopped.
        /// </summary>
        public void Detach()
        {
            if (TracerState.Detached == TracerState)
                return;

            lock (s_traceLock)
            {
                m_results.End();
                CanTrace = false;
                TracerState = TracerState.Detached;
                DoStop(DebugControlsState.Disconnected);
                OnDetached();
            }
        }

        #endregion

        /// <summary>
        /// Called for each traced frame. A Stopped state throws DebugStopException so the running
        /// code unwinds, and a Disconnected state ignores the frame. Otherwise the frame first
        /// updates its thread's stack. The loop then pauses once for every pause frame the stack
        /// offers that passes the context filter and the thread's step.
        /// </summary>
        public void Trace(ExecFrame frame)
        {
            lock (s_traceLock)
            {
                if (DebugControlsState.Stopped == State)
                    throw new DebugStopException();

                if (DebugControlsState.Disconnected == State)
                    return;

                // Stacks are keyed by context plus thread id, so one thread running two contexts
                // gets two separate stacks.
                var id = new DebugThreadId(frame.ContextId, frame.ThreadId);
                var stack = m_results.GetThreadStack(id);

                // With no stored step, a new thread stops only where a breakpoint matches and is
                // active.
                var previousStep = NextStep.PauseOnNextBreakpoint();
                NextStep storedStep;
                if (m_threadSteps.TryGetValue(id, out storedStep))
                    previousStep = storedStep;

                // These two are filled by the stack methods. When swapped is true, the event
                // replaced poppedFrame rather than only pushing a frame.
                var poppedFrame = null as ExecFrame;
                var swapped = false;

                // Every event kind updates the stack inside its when-clause. The push and swap
                // hooks run only when that stack method returns true. Unknown events leave the
                // stack alone.
                switch (frame.Event)
                {
                    case ExecEvent.Call when stack.OnCall(frame):
                        OnStackFramePushed(frame);
                        break;
                    case ExecEvent.Return when stack.OnReturn(frame, out swapped, out poppedFrame):
                        if (swapped) OnStackFrameSwapped(poppedFrame, frame);
                        else OnStackFramePushed(frame);
                        break;
                    case ExecEvent.Line when stack.OnLine(frame, out swapped, out poppedFrame):
                        if (swapped) OnStackFrameSwapped(poppedFrame, frame);
                        else OnStackFramePushed(frame);
                        break;
                    case ExecEvent.Exception when stack.OnException(frame, out swapped, out poppedFrame):
                        if (swapped) OnStackFrameSwapped(poppedFrame, frame);
                        else OnStackFramePushed(frame);
                        break;
                }

                // nextStep starts as the stored step and is replaced by each answer, so later
                // pause frames in the same call are judged by the newest step.
                var nextStep = previousStep;
                while (true)
                {
                    // Check the stack to see if we have a frame where we can stop and
                    // inspect the state of the runtime. We will only use a breakpoint frame
                    // when checking what frame is at the top of the stack.
                    if (!stack.TryGetNextPauseFrame(out var pauseOnFrame))
                        break;

                    // Check if the frames context fits the paused context.
                    if (!CanPauseWith(pauseOnFrame.ContextId))
                        continue;

                    // Check if the next step depth level matches the stack depth.
                    if (!nextStep.ShouldPause(this, pauseOnFrame, stack, out var headFrame))
                        continue;

                    // Set debug datas stack at the head frame point.
                    m_results.SetCurrentThread(id, headFrame);

                    // Clear those contexts that were paused, cause they get recreated
                    m_contexts.Clear();

                    // State becomes Paused before the event is raised, so handlers see it, and the
                    // action methods, which require Paused, accept input during Pause.
                    State = DebugControlsState.Paused;
                    OnPaused();

                    // When paused we are waiting for feedback from an external debugger,
                    // the debugger might set some breakpoints.
                    // Should we just continue the execution, we would set
                    // an executionstep that ignores the next line, (avoiding an inf loop).
                    // By selecting next line or step in the debugger, we would discover the
                    // line we just ignored, causing an inf loop.

                    switch (Pause())
                    {
                        // Stop clears all stored steps through DoStop and throws. The throw leaves
                        // the lock block, which releases the lock, and unwinds the traced code.
                        case DebugAction.Stop:
                            nextStep = NextStep.DoNotPause();
                            DoStop(DebugControlsState.Stopped);
                            throw new DebugStopException();
                        case DebugAction.Continue:
                            // Continuing from an exception pause stores DoNotPause with tracing
                            // on. This thread then never pauses again until DoStop clears the
                            // stored steps.
                            if (ExecEvent.Exception == headFrame.Event)
                            {
                                // The next step depth level is kept the same, which
                                // means that all exception calls are allowed.
                                // Exceptions return null, as we do not care about
                                // the return expression here.
                                nextStep = NextStep.DoNotPause();
                                DoContinue(id, nextStep, canTrace: true);
                                break;
                            }

                            // A normal continue waits for the next matching active breakpoint and
                            // keeps tracing on only if some breakpoint is active.
                            nextStep = NextStep.PauseOnNextBreakpoint();
                            DoContinue(id, nextStep, Breakpoints.HasActive());
                            break;
                        // After an exception pause, each step action stores DoNotPause. Otherwise
                        // the step records the stack's current EventDepth, and NextStep compares
                        // later depths with it: the same depth for over, deeper for in, shallower
                        // for out.
                        case DebugAction.StepOver:
                            // The next step depth level is kept the same
                            nextStep = ExecEvent.Exception == headFrame.Event
                                ? NextStep.DoNotPause()
                                : NextStep.PauseOnSameDepth(stack);
                            DoStepOver(id, nextStep);
                            break;
                        case DebugAction.StepIn:
                            nextStep = ExecEvent.Exception == headFrame.Event
                                ? NextStep.DoNotPause()
                                : NextStep.PauseOnInnrDepth(stack);
                            DoStepIn(id, nextStep);
                            break;
                        case DebugAction.StepOut:
                            nextStep = ExecEvent.Exception == headFrame.Event
                                ? NextStep.DoNotPause()
                                : NextStep.PauseOnOutrDepth(stack);
                            DoStepOut(id, nextStep);
                            break;
                        // Disconnect clears steps and contexts through DoStop. The loop then runs
                        // on with DoNotPause, so this call returns normally, and later calls
                        // return early once State is Disconnected.
                        case DebugAction.Disconnect:
                            nextStep = NextStep.DoNotPause();
                            DoStop(DebugControlsState.Disconnected);
                            break;
                    }
                }
            }
        }

        #region Tracers

        /// <summary>
        /// These context lifecycle callbacks forward to m_results, which files each begun context
        /// under the current run and tracks whether it is running.
        /// </summary>
        public void BeginContextGroup(ContextIdentity contextId)
        {
            m_results.BeginContextGroup(contextId);
        }

        public void BeginContext(ContextIdentity contextId)
        {
            m_results.BeginContext(contextId);
        }

        public void EndContext(ContextIdentity contextId)
        {
            m_results.EndContext(contextId);
        }

        #endregion

        #region BeginContext/EndContext pause

        /// <summary>
        /// An empty filter lets every context pause; otherwise only the selected contexts can.
        /// </summary>
        private bool CanPauseWith(ContextIdentity contextId)
        {
            if (!(m_contexts.Count > 0))
                return true;
            return m_contexts.Contains(contextId);
        }

        /// <summary>
        /// Adds to the filter without clearing it. Because Trace clears the set at each pause, one
        /// call after a pause leaves only this context in it.
        /// </summary>
        private void ShouldPauseWith(ContextIdentity contextId)
        {
            m_contexts.Add(contextId);
        }

        /// <summary>
        /// Replaces the filter. An empty sequence leaves it empty, so every context may pause
        /// again.
        /// </summary>
        private void ShouldPauseWith(IEnumerable<ContextIdentity> contexts)
        {
            m_contexts.Clear();
            foreach (var context in contexts)
                m_contexts.Add(context);
        }

        #endregion

        #region DoControl

        /// <summary>
        /// Unlike DoSetNextStep, the caller chooses CanTrace here, and Continued is raised instead
        /// of a step event.
        /// </summary>
        private void DoContinue(DebugThreadId threadId, NextStep step, bool canTrace = true)
        {
            m_threadSteps[threadId] = step;
            State = DebugControlsState.Debugging;
            CanTrace = canTrace;
            OnContinued();
        }

        private void DoStepOver(DebugThreadId threadId, NextStep step)
        {
            DoSetNextStep(threadId, step);
            OnSteppedOver();
        }

        private void DoStepIn(DebugThreadId threadId, NextStep step)
        {
            DoSetNextStep(threadId, step);
            OnSteppedIn();
        }

        private void DoStepOut(DebugThreadId threadId, NextStep step)
        {
            DoSetNextStep(threadId, step);
            OnSteppedOut();
        }

        /// <summary>
        /// Shared by the three step actions: it stores the thread's step, returns State to
        /// Debugging and always turns tracing on.
        /// </summary>
        private void DoSetNextStep(DebugThreadId threadId, NextStep step)
        {
            m_threadSteps[threadId] = step;
            State = DebugControlsState.Debugging;
            CanTrace = true;
        }

        /// <summary>
        /// Accepts only states at or past Stopped in enum order, so a running state cannot be
        /// passed in. Once State has reached Stopped or beyond, further calls return at once, so
        /// the events fire only once per stop.
        /// </summary>
        private void DoStop(DebugControlsState stopState)
        {
            if (stopState < DebugControlsState.Stopped)
                throw new ExecuteException($"Invalid stop state \"{stopState}\"");

            if (State >= DebugControlsState.Stopped)
                // We do not allow multiple stop calls
                return;

            lock (s_traceLock)
            {
                // Clearing the steps here is what gives threads a fresh default step on a later
                // run, because Attach does not clear them.
                m_results.End();
                m_threadSteps.Clear();
                m_contexts.Clear();
                // Tracing stays on only for Stopped, the state in which Trace throws
                // DebugStopException to end the run. Disconnected turns tracing off.
                CanTrace = stopState == DebugControlsState.Stopped;
                State = stopState;

                switch (State)
                {
                    case DebugControlsState.Stopped:
                        OnStopped();
                        return;
                    case DebugControlsState.Disconnected:
                        OnDisconnected();
                        return;
                }
            }
        }

        #endregion

        #region Events

        public event DebugControlsEventHandler Paused;

        public event DebugControlsEventHandler Continued;

        public event DebugControlsEventHandler SteppedOver;

        public event DebugControlsEventHandler SteppedIn;

        public event DebugControlsEventHandler SteppedOut;

        public event DebugControlsEventHandler Disconnected;

        public event DebugControlsEventHandler Stopped;

        public event DebugControlsEventHandler Resetted;

        #endregion

        #region Actions

        /// <summary>
        /// Every action entry point does nothing unless State is Paused. The context variants first
        /// set the filter that CanPauseWith uses at later pauses.
        /// </summary>
        public void ProceedWith(DebugAction action, ContextIdentity context)
        {
            if (DebugControlsState.Paused != State)
                return;
            ShouldPauseWith(context);
            Proceed(action);
        }

        /// <summary>
        /// The sequence is copied into the set, so changing it later has no effect on the filter.
        /// </summary>
        public void ProceedWith(DebugAction action, IEnumerable<ContextIdentity> contexts)
        {
            if (DebugControlsState.Paused != State)
                return;
            ShouldPauseWith(contexts);
            Proceed(action);
        }

        public void Continue()
        {
            if (DebugControlsState.Paused != State)
                return;
            Proceed(DebugAction.Continue);
        }

        public void StepOver()
        {
            if (DebugControlsState.Paused != State)
                return;
            Proceed(DebugAction.StepOver);
        }

        public void StepIn()
        {
            if (DebugControlsState.Paused != State)
                return;
            Proceed(DebugAction.StepIn);
        }

        public void StepOut()
        {
            if (DebugControlsState.Paused != State)
                return;
            Proceed(DebugAction.StepOut);
        }

        public void Disconnect()
        {
            if (DebugControlsState.Paused != State)
                return;
            Proceed(DebugAction.Disconnect);
        }

        /// <summary>
        /// Results.CurrentContext is the paused frame's context. If that is Unknown it is the
        /// latest run's last context, and if no frame is current it is Empty.
        /// </summary>
        public void ContinueWithCurrent()
        {
            ProceedWith(DebugAction.Continue, Results.CurrentContext);
        }

        public void StepOverWithCurrent()
        {
            ProceedWith(DebugAction.StepOver, Results.CurrentContext);
        }

        public void StepInWithCurrent()
        {
            ProceedWith(DebugAction.StepIn, Results.CurrentContext);
        }

        public void StepOutWithCurrent()
        {
            ProceedWith(DebugAction.StepOut, Results.CurrentContext);
        }

        public void ContinueWith(ContextIdentity context)
        {
            ProceedWith(DebugAction.Continue, context);
        }

        public void StepOverWith(ContextIdentity context)
        {
            ProceedWith(DebugAction.StepOver, context);
        }

        public void StepInWith(ContextIdentity context)
        {
            ProceedWith(DebugAction.StepIn, context);
        }

        public void StepOutWith(ContextIdentity context)
        {
            ProceedWith(DebugAction.StepOut, context);
        }

        public void ContinueWith(IEnumerable<ContextIdentity> contexts)
        {
            ProceedWith(DebugAction.Continue, contexts);
        }

        public void StepOverWith(IEnumerable<ContextIdentity> contexts)
        {
            ProceedWith(DebugAction.StepOver, contexts);
        }

        public void StepInWith(IEnumerable<ContextIdentity> contexts)
        {
            ProceedWith(DebugAction.StepIn, contexts);
        }

        public void StepOutWith(IEnumerable<ContextIdentity> contexts)
        {
            ProceedWith(DebugAction.StepOut, contexts);
        }

        /// <summary>
        /// Like the other actions, Stop only takes effect during a pause; Trace then turns it into
        /// DoStop(Stopped) and a DebugStopException.
        /// </summary>
        public void Stop()
        {
            if (DebugControlsState.Paused != State)
                return;
            Proceed(DebugAction.Stop);
        }

        /// <summary>
        /// Works only after a stop or disconnect, with State at or past Stopped. It wipes every
        /// run, context and thread record and resets the run counter, but leaves State, breakpoints
        /// and expressions unchanged.
        /// </summary>
        public void Reset()
        {
            if (State < DebugControlsState.Stopped)
                return;

            m_results.Reset();
            try
            {
                Resetted?.Invoke(this);
            }
            catch (Exception ex)
            {
                RhinoCode.Logger.Error(
                    $"Error occured during debugger {nameof(Resetted)} event | {ex}");
            }
        }

        #endregion

        #region Breakpoints

        /// <summary>
        /// The set NextStep searches in order for a matching breakpoint. Trace's Continue branch
        /// also asks it whether any breakpoint is active.
        /// </summary>
        public DebugBreakpointSet Breakpoints => m_breakpoints;

        #endregion

        #region Expressions

        public DebugExpressionSet Expressions => m_expressions;

        #endregion

        #region Results

        /// <summary>
        /// The same DebugControlsData that Trace writes, exposed read-only through IDebugData. The
        /// ...WithCurrent actions read the current context from it.
        /// </summary>
        public IDebugData Results => m_results;

        #endregion

        #region Configuration

        #region DebugPauseOnExceptionPolicy

        public event DebugControlsEventHandler PauseOnExceptionPolicyChanged;

        public DebugPauseOnExceptionPolicy PauseOnExceptionPolicy
            => m_pauseOnExceptionPolicy;

        /// <summary>
        /// Takes effect at the next pause check, because NextStep reads PauseOnExceptionPolicy each
        /// time instead of keeping a copy. The change event is raised even when the value is the
        /// same.
        /// </summary>
        public void SetPauseOnExceptionPolicy(DebugPauseOnExceptionPolicy policy)
        {
            m_pauseOnExceptionPolicy = policy;
            OnPauseOnExceptionPolicyChanged();
        }

        public void ResetPauseOnExceptionPolicy()
        {
            m_pauseOnExceptionPolicy
                = DebugPauseOnExceptionPolicy.PauseOnUncaught;
            OnPauseOnExceptionPolicyChanged();
        }

        #endregion

        #endregion

        #region Events

        /// <summary>
        /// Each raiser below logs and swallows handler exceptions, so a failing subscriber cannot
        /// break out of Trace or a state change while the lock is held.
        /// </summary>
        protected virtual void OnAttached(Guid id)
        {
            try
            {
                Attached?.Invoke(id, this);
            }
            catch (Exception ex)
            {
                RhinoCode.Logger.Error(
                    $"Error occured during debugger {nameof(Attached)} event | {ex}");
            }
        }

        protected virtual void OnDetached()
        {
            try
            {
                Detached?.Invoke(this);
            }
            catch (Exception ex)
            {
                RhinoCode.Logger.Error(
                    $"Error occured during debugger {nameof(Detached)} event | {ex}");
            }
        }

        protected virtual void OnPaused()
        {
            try
            {
                Paused?.Invoke(this);
            }
            catch (Exception ex)
            {
                RhinoCode.Logger.Error(
                    $"Error occured during debugger {nameof(Paused)} event | {ex}");
            }
        }

        protected virtual void OnContinued()
        {
            try
            {
                Continued?.Invoke(this);
            }
            catch (Exception ex)
            {
                RhinoCode.Logger.Error(
                    $"Error occured during debugger {nameof(Continued)} event | {ex}");
            }
        }

        protected virtual void OnSteppedOver()
        {
            try
            {
                SteppedOver?.Invoke(this);
            }
            catch (Exception ex)
            {
                RhinoCode.Logger.Error(
                    $"Error occured during debugger {nameof(SteppedOver)} event | {ex}");
            }
        }

        protected virtual void OnSteppedIn()
        {
            try
            {
                SteppedIn?.Invoke(this);
            }
            catch (Exception ex)
            {
                RhinoCode.Logger.Error(
                    $"Error occured during debugger {nameof(SteppedIn)} event | {ex}");
            }
        }

        protected virtual void OnSteppedOut()
        {
            try
            {
                SteppedOut?.Invoke(this);
            }
            catch (Exception ex)
            {
                RhinoCode.Logger.Error(
                    $"Error occured during debugger {nameof(SteppedOut)} event | {ex}");
            }
        }

        protected virtual void OnStopped()
        {
            try
            {
                Stopped?.Invoke(this);
            }
            catch (Exception ex)
            {
                RhinoCode.Logger.Error(
                    $"Error occured during debugger {nameof(Stopped)} event | {ex}");
            }
        }

        protected virtual void OnDisconnected()
        {
            try
            {
                Disconnected?.Invoke(this);
            }
            catch (Exception ex)
            {
                RhinoCode.Logger.Error(
                    $"Error occured during debugger {nameof(Disconnected)} event | {ex}");
            }
        }

        protected virtual void OnPauseOnExceptionPolicyChanged()
        {
            try
            {
                PauseOnExceptionPolicyChanged?.Invoke(this);
            }
            catch (Exception ex)
            {
                RhinoCode.Logger.Error(
                    $"Error occured during debugger {nameof(PauseOnExceptionPolicyChanged)} event | {ex}");
            }
        }

        /// <summary>
        /// Empty hooks for subclasses to mirror stack changes. Trace calls them inside the trace
        /// lock before deciding whether to pause.
        /// </summary>
        protected virtual void OnStackFramePushed(ExecFrame pushed) { }

        protected virtual void OnStackFrameSwapped(ExecFrame popped, ExecFrame pushed) { }

        #endregion

        /// <summary>
        /// Pause runs on the traced thread inside the trace lock, with State already Paused, and
        /// returns the action Trace should apply. Proceed is called by the action methods to
        /// deliver that action.
        /// </summary>
        public abstract DebugAction Pause();

        public abstract void Proceed(DebugAction action);
    }
}

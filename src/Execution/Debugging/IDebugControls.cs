/*
 * Declares debugger controls as an IExecTracer. They raise events for pausing, each kind of step,
 * continuing, stopping, disconnecting and resetting, and report a State. Stepping can apply to all
 * contexts, to the current one, or to given context ids. The controls also hold the
 * pause-on-exception policy, breakpoints, watched expressions and the recorded results. Code
 * attaches them on a debug run and detaches them through EndDebug.
 */
using System.Collections.Generic;
using Rhino.Runtime.Code.Text;

namespace Rhino.Runtime.Code.Execution.Debugging
{
    public delegate void DebugControlsEventHandler(IDebugControls controls);

    /// <summary>
    /// Debugging, paused, stopped or disconnected.
    /// </summary>
    public enum DebugControlsState
    {
        Debugging = 0,
        Paused = 1,
        Stopped = 2,
        Disconnected = 3,
    }

    public interface IDebugControls : IExecTracer
    {
        event DebugControlsEventHandler Paused;

        event DebugControlsEventHandler Continued;
        event DebugControlsEventHandler SteppedOver;
        event DebugControlsEventHandler SteppedIn;
        event DebugControlsEventHandler SteppedOut;

        event DebugControlsEventHandler Disconnected;
        event DebugControlsEventHandler Stopped;

        event DebugControlsEventHandler Resetted;

        DebugControlsState State { get; }

        /// <summary>
        /// Proceed takes the action as a value, while the named methods below give each stepping
        /// action directly.
        /// </summary>
        void Proceed(DebugAction action);
        void ProceedWith(DebugAction action, ContextIdentity context);
        void ProceedWith(DebugAction action, IEnumerable<ContextIdentity> contexts);

        void Continue();
        void StepOver();
        void StepIn();
        void StepOut();

        void ContinueWithCurrent();
        void StepOverWithCurrent();
        void StepInWithCurrent();
        void StepOutWithCurrent();

        void ContinueWith(ContextIdentity context);
        void StepOverWith(ContextIdentity context);
        void StepInWith(ContextIdentity context);
        void StepOutWith(ContextIdentity context);

        void ContinueWith(IEnumerable<ContextIdentity> contexts);
        void StepOverWith(IEnumerable<ContextIdentity> contexts);
        void StepInWith(IEnumerable<ContextIdentity> contexts);
        void StepOutWith(IEnumerable<ContextIdentity> contexts);

        void Stop();
        void Disconnect();

        void Reset();

        event DebugControlsEventHandler PauseOnExceptionPolicyChanged;
        DebugPauseOnExceptionPolicy PauseOnExceptionPolicy { get; }

        void SetPauseOnExceptionPolicy(DebugPauseOnExceptionPolicy policy);
        void ResetPauseOnExceptionPolicy();

        DebugBreakpointSet Breakpoints { get; }
        DebugExpressionSet Expressions { get; }

        IDebugData Results { get; }
    }

    /// <summary>
    /// Which exceptions cause a pause: any exception, only uncaught ones, or none.
    /// </summary>
    public enum DebugPauseOnExceptionPolicy
    {
        PauseOnAny = 0,
        PauseOnUncaught = 1,
        PauseOnNone = 2
    }
}

namespace Rhino.Runtime.Code.Execution.Debugging
{
    /// <summary>
    /// Tracer run behaviour to determine if we are ready to pause, and at what
    /// stack depth.
    /// Note, exception stacks are special.
    /// Exception events are always fresh on the stack as the stack contains the
    /// frame that event the exception first occured in, and nothing more.
    /// If a exception is used inside a stack that handles it, the stack depth
    /// will be different from the outer stacks depth, but no change to the stack
    /// will be recieved. The only thing that happens the return event will reference
    /// the exception stack rather than the exception stack.
    /// </summary>
    public class NextStep
    {
        private readonly NextStepKind _stepKind = NextStepKind.PauseOnNextTrace;

        private readonly int _stepDepth;

        public static NextStep DoNotPause()
            => new NextStep(NextStepKind.DoNotPause, -1);

        public static NextStep PauseOnNextBreakpoint()
            => new NextStep(NextStepKind.PauseOnNextBreakpoint, -1);

        public static NextStep PauseOnSameDepth(DebugThreadEventStack stack)
            => new NextStep(NextStepKind.PauseOnSameStackLevel, stack.EventDepth);

        public static NextStep PauseOnOutrDepth(DebugThreadEventStack stack)
            => new NextStep(NextStepKind.PauseOnOutrStackLevel, stack.EventDepth);

        public static NextStep PauseOnInnrDepth(DebugThreadEventStack stack)
            => new NextStep(NextStepKind.PauseOnInnrStackLevel, stack.EventDepth);

        private NextStep(NextStepKind kind)
        {
            _stepKind = kind;
        }

        private NextStep(NextStepKind kind, int depth) : this(kind)
        {
            _stepDepth = depth;
        }

        public bool ShouldPause(DebugControls controls, ExecFrame frame, DebugThreadEventStack stack, out ExecFrame headFrame)
        {
            // Return the frame we are about to pause with, and the
            // pausing frame is just the examined frame, unless otherwise stated.
            headFrame = frame;

            var kind = _stepKind;

            // Avoid calling the stack for position lookup.
            // The stack is getting pushed / popped before this method gets called
            var nextDepth = _stepDepth + 1;
            var prevDepth = _stepDepth - 1;
            // Ensure there is not a mistake in the math.
            prevDepth = prevDepth >= 0 ? prevDepth : 0;

            var isReturn = ExecEvent.Return == frame.Event;
            var isLine = ExecEvent.Line == frame.Event;
            var isExp = ExecEvent.Exception == frame.Event;

            if (NextStepKind.DoNotPause == kind)
                return false;

            if (ExecEvent.Unknown == frame.Event)
                return false;

            if (isReturn && stack.TryPeek(out var top))
            {
                if (ExecEvent.Exception == top.Event && top.Reference == frame.Reference)
                {
                    // Pausing on exception uncaught. We recieve an exception event trace,
                    // and a return event with the same statement.
                    // In this case, we need to return exception frame, as the return frame
                    // is never really executed.
                    if (DebugPauseOnExceptionPolicy.PauseOnUncaught == controls.PauseOnExceptionPolicy)
                    {
                        headFrame = top;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            if (isExp && DebugPauseOnExceptionPolicy.PauseOnAny == controls.PauseOnExceptionPolicy)
            {
                return true;
            }

            switch (kind)
            {
                case NextStepKind.PauseOnNextTrace:
                    // Return traces do not come with a reference,
                    // so we can not break on them.
                    if (isReturn) return false;
                    // For next trac, we can only break below
                    // root depth, as no stack, is not really debugable.
                    return stack.EventDepth != 0;

                case NextStepKind.PauseOnNextBreakpoint:
                    // Return traces do not come with a reference,
                    // so we can not break on them.
                    if (isReturn) return false;
                    // Find a breakpoint, that matches the stack frame.
                    var b = FindBreakpointFor(controls, frame);
                    return null != b && b.IsActive;

                case NextStepKind.PauseOnSameStackLevel:
                    if (isReturn)
                        // In case of returns we need to pop the frame, so we're at
                        // a lower depth level. Return statements are not really debugable,
                        // as we have no references. The point is to pause at the next hitable
                        // statement.
                        return stack.EventDepth < _stepDepth;
                    // Done allow pauses on root depth, the reason is,
                    // that if we stepover a method, we expect to end up "under"
                    // the called method, and not in a new unreachable start-trace branch that
                    // the root branch represents. For that to happen we need a context-less
                    // trace pass, but then we would not really be using the root branch
                    // in the context of a paused start, so I guess "Call it a day".
                    return stack.EventDepth == _stepDepth
                        && 0 < stack.EventDepth
                        && CanPauseWithPausePolicy(controls, frame);

                case NextStepKind.PauseOnInnrStackLevel:
                    if (isReturn)
                        // In case of returns we need to pop the frame, so we're at
                        // a lower depth level. Return statements are not really debugable,
                        // as we have no references. The point is to pause at the next hitable
                        // statement.
                        return stack.EventDepth < _stepDepth;
                    if (stack.EventDepth >= _stepDepth)
                        // Uhuh, already stepped into, any following calls are stepped into.
                        return CanPauseWithPausePolicy(controls, frame);
                    // Attempting to initiate the step in call (call op-code), so break
                    // once we know that the trace is about to enter the next stack frame.
                    return stack.EventDepth == nextDepth
                        && CanPauseWithPausePolicy(controls, frame);

                case NextStepKind.PauseOnOutrStackLevel:
                    if (ExecEvent.Unknown == frame.Event)
                        return false;
                    // We could break, with the pops removing the recently pushed stack frame...
                    if (isReturn)
                        return stack.EventDepth < _stepDepth;
                    // Call stepout, so break once we know that the trace is about to exit the
                    // current stack frame. An no, don't confuse enter with exit,
                    // it sounds way cooler if in code :3
                    return stack.EventDepth == prevDepth
                        && stack.EventDepth > 0
                        && CanPauseWithPausePolicy(controls, frame);

                default: return false;
            }
        }

        private DebugBreakpoint FindBreakpointFor(DebugControls d, ExecFrame frame)
        {
            foreach (var b in d.Breakpoints)
                if (b.Matches(frame))
                    return b;
            return null;
        }

        private bool CanPauseWithPausePolicy(DebugControls controls, ExecFrame frame)
        {
            if (ExecEvent.Exception == frame.Event
                && DebugPauseOnExceptionPolicy.PauseOnAny != controls.PauseOnExceptionPolicy)
                return false;
            return true;
        }
    }
}

/*
 * Base for progress states that pause for an answer: it stores a default and the actual result and
 * hands the pausing to a lock. Result starts at the default, so reading it before any answer gives
 * the default.
 */
using System;

namespace Rhino.Runtime.Code.Languages
{
    // A wait state that the user must respond to.
    public abstract class ProgressWaitState<TResult> : ProgressState, IProgressWaitState
    {
        // The answer used when user response is not set.
        public TResult DefaultResult { get; private set; }

        // user result
        public TResult Result { get; private set; }

        readonly ProgressWaitStateLock<TResult> _lock;

        public bool IsWaiting => _lock.IsWaiting;

        public ProgressWaitState(ProgressWaitStateLock<TResult> stateLock, float progress, string message, TResult defaultResult)
            : base(progress, message)
        {
            _lock = stateLock;

            if (_lock == null)
                throw new ArgumentNullException(nameof(stateLock));

            DefaultResult = defaultResult;
            Result = DefaultResult;
        }

        public void Wait() => _lock.Wait();

        public void Continue() => Continue(DefaultResult);

        public void Continue(TResult result)
        {
            // Must come before the lock call, because with the manual-reset lock the woken thread
            // may read Result immediately, and a callback may do the same.
            Result = result;
            _lock.Continue(Result);
        }
    }
}

/*
 * Two ways to hold a wait state until an answer arrives. The callback variant only marks itself
 * waiting and passes the answer to its callback when Continue runs. The manual-reset variant
 * blocks the thread that calls Wait until another thread calls Continue, and does not keep the
 * answer itself. IsWaiting is true between Wait and Continue.
 */
using System.Threading;

namespace Rhino.Runtime.Code.Languages
{
    /// <summary>
    /// Locking object for ProgressWaitState
    /// </summary>
    public abstract class ProgressWaitStateLock<TResult>
    {
        public bool IsWaiting { get; protected set; } = false;

        protected ProgressWaitStateLock() { }

        public abstract void Wait();

        public abstract void Continue(TResult result);
    }

    /// <summary>
    /// Sends a callback to resume.
    /// </summary>
    public sealed class ProgressWaitStateLockWithCallback<TResult> : ProgressWaitStateLock<TResult>
    {
        readonly System.Action<TResult> _callback;

        public ProgressWaitStateLockWithCallback(System.Action<TResult> callback) { _callback = callback; }

        public override void Wait() { IsWaiting = true; }

        public override void Continue(TResult result)
        {
            IsWaiting = false;
            _callback.Invoke(result);
        }
    }

    /// <summary>
    /// Changes value to resume.
    /// </summary>
    public sealed class ProgressWaitStateLockWithManualReset<TResult> : ProgressWaitStateLock<TResult>
    {
        /// <summary>
        /// Starts unsignaled and is never reset, so once Continue has run, every later Wait returns
        /// at once.
        /// </summary>
        readonly ManualResetEvent _lock = new ManualResetEvent(false);

        public override void Wait()
        {
            IsWaiting = true;
            _lock.WaitOne();
        }

        public override void Continue(TResult result)
        {
            IsWaiting = false;
            _lock.Set();
        }
    }
}

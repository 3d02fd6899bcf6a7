/*
 * Yes/no wait state whose default answer is always true; without a callback Wait blocks the
 * calling thread, and with one the answer goes to the callback instead.
 */
using System;

namespace Rhino.Runtime.Code.Languages
{
    /// <summary>
    /// A wait state with a yes/no answer.
    /// </summary>
    public class WaitYesNo : ProgressWaitState<bool>
    {
        public WaitYesNo(string message, float progress = 0.0f)
            : base(new ProgressWaitStateLockWithManualReset<bool>(), progress, message, true) { }

        public WaitYesNo(string message, Action<bool> callback, float progress = 0.0f)
            : base(new ProgressWaitStateLockWithCallback<bool>(callback), progress, message, true) { }
    }
}

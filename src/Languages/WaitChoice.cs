/*
 * Multiple-choice wait state with an integer answer and an editable list of option strings. The
 * constructor without a callback makes Wait block the calling thread; the other delivers the
 * answer to the callback.
 */
using System;
using System.Collections.Generic;

namespace Rhino.Runtime.Code.Languages
{
    /// <summary>
    /// A wait state with multuple choice.
    /// </summary>
    public class WaitChoice : ProgressWaitState<int>
    {
        readonly List<string> _options = new List<string>();

        public WaitChoice(string message, int defaultValue, float progress = 0.0f)
            : base(new ProgressWaitStateLockWithManualReset<int>(), progress, message, defaultValue) { }

        public WaitChoice(string message, int defaultValue, Action<int> callback, float progress = 0.0f)
            : base(new ProgressWaitStateLockWithCallback<int>(callback), progress, message, defaultValue) { }

        /// <summary>
        /// Returns the backing list itself, so callers add options through it.
        /// </summary>
        public ICollection<string> Options => _options;
    }
}

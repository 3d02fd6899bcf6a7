/*
 * Holds debug breakpoints in a concurrent hash set guarded by the base class's m_lock, and raises
 * Changed when the set or a breakpoint's active state changes. The activation methods flip
 * IsActive under the write lock and raise Changed after releasing it, only when at least one flag
 * actually changed. The removal and retargeting methods find breakpoints by code or URI through
 * WhereBreaks and WhereReferences, copying the matches with ToArray before m_items is altered.
 * Add, Remove and Clear delegate to the base LockAnd helpers, and the OnHashSetChanged override
 * forwards base change notifications to Changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Execution.Debugging
{

    public sealed class DebugBreakpointSet : ConcurrentHashSet<DebugBreakpoint>, ISerializable
    {
        public event DebugBreakpointCollectionChangedEventHandler Changed;

        [DataConstructor]
        public DebugBreakpointSet() : base() { }

        #region Constructors

            public DebugBreakpointSet(IEnumerable<DebugBreakpoint> breakpoints)
            : base(breakpoints) { }

        #endregion

        /// <summary>
        /// An empty set counts as all active, because All over no items is true; HasActive returns
        /// false in that case.
        /// </summary>
        public bool AreActive()
        {
            return m_items.All(bp => bp.IsActive);
        }
        /// <summary>
        /// Considers only the breakpoints WhereBreaks selects for the code; when none are selected,
        /// the result is true.
        /// </summary>
        public bool AreActive(ICode code)
        {
            return this.WhereBreaks(code).All(bp => bp.IsActive);
        }

        public bool HasActive()
        {
            return m_items.Any(bp => bp.IsActive);
        }
        public bool HasActive(ICode code)
        {
            return this.WhereBreaks(code).Any(bp => bp.IsActive);
        }

        public void Activate()
        {
            var isChanged = false;

            m_lock.EnterWriteLock();
            try
            {
                foreach (var bp in m_items)
                {
                    // A change is recorded only when a breakpoint was inactive; for example, three
                    // already active breakpoints leave isChanged false, so no event is raised.
                    isChanged |= !bp.IsActive;
                    bp.IsActive = true;
                }
            }
            finally
            {
                if (m_lock.IsWriteLockHeld) m_lock.ExitWriteLock();
            }

            // Changed is raised after the write lock is released, so handlers never run while it
            // is held.
            if (isChanged) Changed?.Invoke(this);
        }
        public void Activate(ICode code)
        {
            var isChanged = false;
            m_lock.EnterWriteLock();
            try
            {
                foreach (var bp in this.WhereBreaks(code).ToArray())
                {
                    isChanged |= !bp.IsActive;
                    bp.IsActive = true;
                }
            }
            finally
            {
                if (m_lock.IsWriteLockHeld) m_lock.ExitWriteLock();
            }

            if (isChanged) Changed?.Invoke(this);
        }
        /// <summary>
        /// The breakpoint's flag is set whether or not it belongs to this set, and Changed is
        /// raised if it was inactive.
        /// </summary>
        public void Activate(DebugBreakpoint breakpoint)
        {
            var isChanged = false;

            m_lock.EnterWriteLock();
            try
            {
                isChanged |= !breakpoint.IsActive;
                breakpoint.IsActive = true;
            }
            finally
            {
                if (m_lock.IsWriteLockHeld) m_lock.ExitWriteLock();
            }

            if (isChanged) Changed?.Invoke(this);
        }

        public void Deactivate()
        {
            var isChanged = false;

            m_lock.EnterWriteLock();
            try
            {
                foreach (var bp in m_items)
                {
                    // Mirrors Activate: a change is recorded only when a breakpoint was active.
                    isChanged |= bp.IsActive;
                    bp.IsActive = false;
                }
            }
            finally
            {
                if (m_lock.IsWriteLockHeld) m_lock.ExitWriteLock();
            }

            if (isChanged) Changed?.Invoke(this);
        }
        public void Deactivate(ICode code)
        {
            var isChanged = false;

            m_lock.EnterWriteLock();
            try
            {
                foreach (var bp in this.WhereBreaks(code).ToArray())
                {
                    isChanged |= bp.IsActive;
                    bp.IsActive = false;
                }
            }
            finally
            {
                if (m_lock.IsWriteLockHeld) m_lock.ExitWriteLock();
            }

            if (isChanged) Changed?.Invoke(this);
        }
        public void Deactivate(DebugBreakpoint breakpoint)
        {
            var isChanged = false;

            m_lock.EnterWriteLock();
            try
            {
                isChanged |= breakpoint.IsActive;
                breakpoint.IsActive = false;
            }
            finally
            {
                if (m_lock.IsWriteLockHeld) m_lock.ExitWriteLock();
            }

            if (isChanged) Changed?.Invoke(this);
        }

        public void Add(DebugBreakpoint breakpoint)
        {
            LockAndAdd(breakpoint);
        }
        public void Add(IEnumerable<DebugBreakpoint> breakpoints)
        {
            LockAndAdd(breakpoints);
        }
        public void Remove(DebugBreakpoint breakpoint)
        {
            LockAndRemove(breakpoint);
        }
        public void Remove(IEnumerable<DebugBreakpoint> breakpoints)
        {
            LockAndRemove(breakpoints);
        }
        public void Clear()
        {
            LockAndClear();
        }

        /// <summary>
        /// Removes what WhereBreaks selects for the code, while RemoveReferences selects through
        /// the code's URI with WhereReferences; both copy the selection before removing.
        /// </summary>
        public void RemoveBreakpoints(ICode code)
        {
            LockAndRemove(this.WhereBreaks(code).ToArray());
        }
        public void RemoveReferences(ICode code)
        {
            RemoveReferences(code.Uri);
        }
        public void RemoveReferences(Uri uri)
        {
            LockAndRemove(this.WhereReferences(uri).ToArray());
        }
        public void UpdateReferences(Uri uri, ICode code)
        {
            m_lock.EnterWriteLock();
            try
            {
                // Only CodeReferenceBreakpoints whose reference points at the URI are replaced,
                // and other breakpoint kinds stay untouched. The matches are copied with ToArray
                // so that m_items can be changed inside the loop.
                foreach (var breakpoint in m_items.OfType<CodeReferenceBreakpoint>().Where(b => b.Reference.References(uri)).ToArray())
                {
                    // The replacement keeps the position and active flag, but takes its URI and
                    // title from the new code.
                    var replacementBreakpoint = breakpoint.With(code);
                    m_items.Remove(breakpoint);
                    m_items.Add(replacementBreakpoint);
                }
            }
            finally
            {
                if (m_lock.IsWriteLockHeld) m_lock.ExitWriteLock();
            }

            // Changed is raised even when no breakpoint referenced the URI.
            Changed?.Invoke(this);
        }
        public void UpdateReferences(Uri uri, Uri newUri)
        {
            m_lock.EnterWriteLock();
            try
            {
                foreach (var breakpoint in m_items.OfType<CodeReferenceBreakpoint>().Where(b => b.Reference.References(uri)).ToArray())
                {
                    var replacementBreakpoint = breakpoint.With(newUri);
                    m_items.Remove(breakpoint);
                    m_items.Add(replacementBreakpoint);
                }
            }
            finally
            {
                if (m_lock.IsWriteLockHeld) m_lock.ExitWriteLock();
            }

            Changed?.Invoke(this);
        }
        public void ReplaceReferences(ICode code, IEnumerable<CodeReferenceBreakpoint> breakpoints)
        {
            ReplaceReferences(code.Uri, breakpoints);
        }
        public void ReplaceReferences(Uri uri, IEnumerable<CodeReferenceBreakpoint> breakpoints)
        {
            m_lock.EnterWriteLock();
            try
            {
                // Every breakpoint referencing the URI is dropped, then the given breakpoints are
                // added as is, without checking their URI. The caller's sequence is enumerated
                // while the write lock is held.
                foreach (var breakpoint in this.WhereReferences(uri).ToArray()) m_items.Remove(breakpoint);
                foreach (var codeBreakpoint in breakpoints) m_items.Add(codeBreakpoint);
            }
            finally
            {
                if (m_lock.IsWriteLockHeld) m_lock.ExitWriteLock();
            }

            Changed?.Invoke(this);
        }

        /// <summary>
        /// Forwards base set-change notifications to Changed subscribers.
        /// </summary>
        protected override void OnHashSetChanged()
        {
            base.OnHashSetChanged();
            Changed?.Invoke(this);
        }

        public void Read(IReader reader)
        {
            // A missing array leaves the current breakpoints untouched; otherwise Reset replaces
            // all of them.
            if (reader.TryReadArray(out DebugBreakpoint[] breakpoints))
                Reset(breakpoints);
        }
        public void Write(IWriter writer)
        {
            writer.WriteArray(m_items);
        }
    }
}

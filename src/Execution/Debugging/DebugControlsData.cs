/*
 * Stores the debugger's run data: one event stack per context and thread pair, the contexts begun
 * in each numbered run, and whether each context is still running. Begin starts a new run by
 * bumping the run id and clearing threads and status, but keeps the context lists of earlier runs.
 * Reset wipes everything and sets the run id back to zero. The query members read these tables to
 * list runs, contexts and threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Runtime.Code.Execution.Debugging
{
    public sealed class DebugControlsData
      : IDebugData, IExecTracerResults
    {
        private const int STACK_INIT_CAPACITY = 32;

        private readonly Dictionary<DebugThreadId, DebugThreadEventStack>
                                           _threadsByContext = new Dictionary<DebugThreadId, DebugThreadEventStack>();

        /// <summary>
        /// Maps a run id to the contexts begun in it. A run gets an entry only when its first
        /// context begins.
        /// </summary>
        private readonly Dictionary<int, HashSet<ContextIdentity>>
                                           _contextsByRun = new Dictionary<int, HashSet<ContextIdentity>>();

        private readonly Dictionary<ContextIdentity, bool>
                                           _statusByContext = new Dictionary<ContextIdentity, bool>();

        /// <summary>
        /// Starts at zero and the first Begin makes it 1. A context begun before any Begin is filed
        /// under run 0.
        /// </summary>
        private int _runId = 0;

        public ExecThread CurrentThread { get; private set; } = ExecThread.Empty;

        public void Begin()
        {
            _runId++;
            _threadsByContext.Clear();
            _statusByContext.Clear();
            CurrentThread = ExecThread.Empty;
        }

        public void BeginContextGroup(ContextIdentity a) { }

        /// <summary>
        /// Throws on a null context. A repeated context is kept once by the set but is marked
        /// running again.
        /// </summary>
        public void BeginContext(ContextIdentity contextId)
        {
            if (null == contextId)
                throw new ArgumentNullException(nameof(contextId));

            if (!_contextsByRun.ContainsKey(_runId))
                _contextsByRun[_runId] = new HashSet<ContextIdentity>();

            _contextsByRun[_runId].Add(contextId);
            _statusByContext[contextId] = true;
        }

        public void EndContext(ContextIdentity contextId)
        {
            _statusByContext[contextId] = false;
        }

        /// <summary>
        /// The stack for id must already exist, or the indexer throws KeyNotFoundException. Trace
        /// always calls GetThreadStack for the id before this.
        /// </summary>
        public void SetCurrentThread(DebugThreadId id, ExecFrame head)
        {
            var stack = _threadsByContext[id];
            CurrentThread = new ExecThread(id.ThreadId, stack.GetFramesWithHead(head));
        }

        /// <summary>
        /// Creates an empty stack the first time an id is seen, so every traced thread id ends up
        /// with one.
        /// </summary>
        public DebugThreadEventStack GetThreadStack(DebugThreadId id)
        {
            if (!_threadsByContext.ContainsKey(id))
                _threadsByContext[id] = new DebugThreadEventStack();
            return _threadsByContext[id];
        }

        public void End()
        { }

        public void Reset()
        {
            _runId = 0;
            _contextsByRun.Clear();
            _threadsByContext.Clear();
            _statusByContext.Clear();
            CurrentThread = ExecThread.Empty;
        }

        /// <summary>
        /// Takes the last key in the dictionary's enumeration as the latest run, and returns 0 when
        /// no context has begun in any run.
        /// </summary>
        public int GetRunCount()
        {
            if (_contextsByRun.Keys.Any())
                return _contextsByRun.Keys.Last();
            return 0;
        }

        /// <summary>
        /// Throws MissingRunException when the run from GetRunCount has no entry, as when no
        /// context has begun yet.
        /// </summary>
        public ContextIdentity GetLastContext()
        {
            return GetContexts(GetRunCount()).Last();
        }

        public ContextIdentity GetLastContext(int run)
        {
            if (_contextsByRun.TryGetValue(run, out var c))
                return c.Last();
            throw new MissingRunException(run);
        }

        public IEnumerable<ContextIdentity> GetContexts(int run)
        {
            if (_contextsByRun.TryGetValue(run, out var c))
                return c;
            throw new MissingRunException(run);
        }

        public int ContextCount
        {
            get
            {
                var count = 0;
                foreach (var c in _contextsByRun.Values)
                    count += c.Count;
                return count;
            }
        }

        /// <summary>
        /// Unknown falls back to the last context of the latest run, and a missing current frame
        /// yields Empty.
        /// </summary>
        public ContextIdentity CurrentContext
        {
            get
            {
                var frame = CurrentThread?.CurrentFrame;
                if (null != frame)
                    if (ContextIdentity.Unknown == frame.ContextId)
                        return GetLastContext();
                    else return frame.ContextId;
                return ContextIdentity.Empty;
            }
        }

        public IEnumerable<ContextIdentity> GetContexts()
        {
            foreach (var contexts in _contextsByRun.Values)
                foreach (var context in contexts)
                    yield return context;
        }

        /// <summary>
        /// A context never begun counts as not running.
        /// </summary>
        public bool IsRunning(ContextIdentity contextId)
        {
            if (_statusByContext.TryGetValue(contextId, out var result))
                return result;
            return false;
        }

        public int ThreadCount => _threadsByContext.Keys.Count;

        public IEnumerable<ExecThread> GetThreads()
        {
            foreach (var kvp in _threadsByContext)
                yield return new ExecThread(kvp.Key.ThreadId, kvp.Value);
        }

        /// <summary>
        /// A thread is listed if any frame on its stack belongs to one of the run's contexts. An
        /// unknown run yields nothing.
        /// </summary>
        public IEnumerable<ExecThread> GetThreads(int run)
        {
            if (_contextsByRun.TryGetValue(run, out var ids))
                foreach (var kvp in _threadsByContext)
                    if (kvp.Value.Any(f => ids.Contains(f.ContextId)))
                        yield return new ExecThread(kvp.Key.ThreadId, kvp.Value);
        }

        /// <summary>
        /// Yields nothing unless the context was begun in that run. Otherwise it lists threads
        /// whose stacks hold a frame from that context.
        /// </summary>
        public IEnumerable<ExecThread> GetThreads(int run, ContextIdentity contextId)
        {
            if (_contextsByRun.TryGetValue(run, out var contexts) && contexts.Contains(contextId))
                foreach (var kvp in _threadsByContext)
                    if (kvp.Value.Any(f => f.ContextId == contextId))
                        yield return new ExecThread(kvp.Key.ThreadId, kvp.Value);
        }
    }
}

using System.Collections.Concurrent;
using System.Linq;

namespace Rhino.Runtime.Code.Execution
{
  /// <summary>
  /// Represents a base tracker for code/tracer pair, tracking a given Tracer for a Code, indexed by key.
  /// </summary>
  public abstract class CodeTracerTracker<TKey>
  {
    protected readonly ConcurrentDictionary<TKey, CodeTracerRecord> m_records 
      = new ConcurrentDictionary<TKey, CodeTracerRecord>();

    #region Construction

    protected CodeTracerTracker()
    {}

    #endregion
    protected class CodeTracerRecord
    {
      public Code Code { get; }

      public IExecTracer Tracer { get; }

      public CodeTracerRecord(Code code, IExecTracer tracer)
      {
        Code = code;
        Tracer = tracer;
      }
    }

    /// <summary>
    /// Gets a value indicating whether there is anything being tracked.
    /// </summary>
    public bool IsTrackingAny => m_records.Values.Any();

    public abstract void BeginTrack(Code code, IExecTracer tracer);

    public abstract void EndTrack(Code code);

    /// <summary>
    /// Tries to get the Code by a given key.
    /// </summary>
    /// <param name="key">The key to use for looking up Code</param>
    /// <param name="code">Output param to hold code if found</param>
    /// <returns>true if found and set; otherwise false.</returns>
    public bool TryGetCode(TKey key, out Code code)
    {
      code = null;
      if (m_records.TryGetValue(key, out var rec))
      {
        code = rec.Code;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Tries to get the Tracer by a given key.
    /// </summary>
    /// <param name="key">The key to use for looking up Tracer</param>
    /// <param name="tracer">Output param to hold tracer if found</param>
    /// <returns>true if found and set; otherwise false.</returns>
    public bool TryGetTracer(TKey key, out IExecTracer tracer)
    {
      tracer = null;
      if (m_records.TryGetValue(key, out var rec))
      {
        tracer = rec.Tracer;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Resets tracker - removes all tracks.
    /// </summary>
    public void Reset() => m_records.Clear();

    /// <summary>
    /// Begins tracking with a given key, Code and Tracer. Called from implementations deriving this tracker base.
    /// </summary>
    /// <param name="key">The key of the track.</param>
    /// <param name="code">The code being tracked.</param>
    /// <param name="tracer">The tracer tracking the Code.</param>
    protected void BeginTrack(TKey key, Code code, IExecTracer tracer)
    {
      m_records.TryAdd(key, new CodeTracerRecord(code, tracer));
    }

    /// <summary>
    /// Ends tracking by a given key. Called from implementations deriving this tracker base.
    /// </summary>
    /// <param name="key">The key of track to end.</param>
    protected void EndTrack(TKey key)
    {
      m_records.TryRemove(key, out var oldValue);
    }

  }
}

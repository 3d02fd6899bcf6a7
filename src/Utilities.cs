/*
 * Gathers small shared helpers. AutoTokenSource hands out one live cancellation token at a time
 * and cancels the previous one. ConcurrentHashSet guards a set with a reader/writer lock, and its
 * LockAnd* methods call OnHashSetChanged after the lock is released, only when the set actually
 * changed. ProcessResult and Result are plain outcome objects, and Result's static helpers pair a
 * bool return with an out result. ProgressReport and ProgressReporter print progress lines to the
 * console and skip verbose reports unless the reporter is itself verbose.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace Rhino.Runtime.Code
{
  /// <summary>
  /// Represents a helper class for automatically managing cancellation tokens.
  /// Each new token created, will automatically dispose the last token.
  /// </summary>
  public class AutoTokenSource : IDisposable
  {
    protected CancellationTokenSource m_tsource;
    protected readonly object m_requestLock = new object();

    /// <summary>
    /// Makes a new token, if an old token exists and hasn't been cancelled it will be cancelled.
    /// </summary>
    public CancellationToken NextToken()
    {
      // The lock serialises requests; the previous source is cancelled before it is disposed, so
      // tokens handed out earlier see the cancellation.
      lock (m_requestLock)
      {
        if (m_tsource is not null)
        {
          if (!m_tsource.IsCancellationRequested)
          {
            m_tsource.Cancel();
          }
        }
        m_tsource?.Dispose();
        m_tsource = new CancellationTokenSource();
        return m_tsource.Token;
      }
    }

    public void Dispose()
    {
      m_tsource?.Dispose();
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    { }
  }
  /// <summary>
  /// Represents a thread safe hashset of <typeparamref name="TItem"/>.
  /// </summary>
  public abstract class ConcurrentHashSet<TItem> : IEnumerable<TItem>
  {
    /// <summary>
    /// Always false: callers can change the set through the derived type's LockAnd* methods.
    /// </summary>
    public bool IsReadOnly => false;

    public int Count
    {
      get
      {
        m_lock.EnterReadLock();
        try
        {
          return m_items.Count;
        }
        finally
        {
          if (m_lock.IsReadLockHeld) m_lock.ExitReadLock();
        }
      }
    }

    #region Fields

    /// <summary>
    /// Recursive, so code running under the lock can re-enter it.
    /// </summary>
    protected readonly ReaderWriterLockSlim m_lock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
    protected readonly HashSet<TItem> m_items = new HashSet<TItem>();

    #endregion Fields

    #region Constructors
    protected ConcurrentHashSet() { }

    protected ConcurrentHashSet(IEnumerable<TItem> items) => m_items = new HashSet<TItem>(items);

    #endregion Constructors

    public bool Contains(TItem item)
    {
      m_lock.EnterReadLock();
      try
      {
        return m_items.Contains(item);
      }
      finally
      {
        if (m_lock.IsReadLockHeld) m_lock.ExitReadLock();
      }
    }
    /// <summary>
    /// Returns whether the item was new; OnHashSetChanged runs after the lock is released and only
    /// on a change.
    /// </summary>
    protected bool LockAndAdd(TItem item)
    {
      var changed = false;
      m_lock.EnterWriteLock();
      try
      {
        changed = m_items.Add(item);
      }
      finally
      {
        if (m_lock.IsWriteLockHeld) m_lock.ExitWriteLock();
      }
      if (changed) OnHashSetChanged();
      return changed;
    }

    protected bool LockAndAdd(IEnumerable<TItem> items)
    {
      var changed = false;
      m_lock.EnterWriteLock();
      try
      {
        foreach (var item in items)
        {
          // Returns true when at least one item was new, and the hook fires once for the whole
          // batch.
          changed |= m_items.Add(item);
        }
      }
      finally
      {
        if (m_lock.IsWriteLockHeld) m_lock.ExitWriteLock();
      }
      if (changed) OnHashSetChanged();
      return changed;
    }


    /// <summary>
    /// Returns false and skips the hook when the item was not present.
    /// </summary>
    protected bool LockAndRemove(TItem item)
    {
      var changed = false;
      m_lock.EnterWriteLock();
      try
      {
        changed = m_items.Remove(item);
      }
      finally
      {
        if (m_lock.IsWriteLockHeld) m_lock.ExitWriteLock();
      }
      if (changed) OnHashSetChanged();
      return changed;
    }

    protected bool LockAndRemove(IEnumerable<TItem> items)
    {
      var removed = false;
      m_lock.EnterWriteLock();
      try
      {
        foreach (var item in items)
        {
          // True if at least one item was present and removed.
          removed |= m_items.Remove(item);
        }
      }
      finally
      {
        if (m_lock.IsWriteLockHeld) m_lock.ExitWriteLock();
      }
      if (removed) OnHashSetChanged();
      return removed;
    }

    /// <summary>
    /// newItem is added whether or not item was present, but the return value and the hook depend
    /// only on the removal. For example, if item is absent, newItem is still added, the method
    /// returns false and the hook is not called.
    /// </summary>
    protected bool LockAndReplace(TItem item, TItem newItem)
    {
      var removed = false;
      m_lock.EnterWriteLock();
      try
      {
        removed = m_items.Remove(item);
        m_items.Add(newItem);
      }
      finally
      {
        if (m_lock.IsWriteLockHeld) m_lock.ExitWriteLock();
      }
      if (removed) OnHashSetChanged();
      return removed;
    }

    /// <summary>
    /// Clears the set and then refills it; empty input leaves it empty, returns false and skips the
    /// hook.
    /// </summary>
    protected bool LockAndReplace(IEnumerable<TItem> items)
    {
      var replaced = false;
      m_lock.EnterWriteLock();
      try
      {
        m_items.Clear();
        foreach (var item in items)
        {
          replaced |= m_items.Add(item);
        }
      }
      finally
      {
        if (m_lock.IsWriteLockHeld) m_lock.ExitWriteLock();
      }
      if (replaced) OnHashSetChanged();
      return replaced;
    }

    /// <summary>
    /// The hook always runs, even when the set was already empty.
    /// </summary>
    protected void LockAndClear()
    {
      m_lock.EnterWriteLock();
      try
      {
        m_items.Clear();
      }
      finally
      {
        if (m_lock.IsWriteLockHeld) m_lock.ExitWriteLock();
      }
      OnHashSetChanged();
    }

    protected virtual void OnHashSetChanged()
    { }

    public void CopyTo(TItem[] array, int arrayIndex)
    {
      // Copies while holding the write lock, so the snapshot is consistent with concurrent
      // writers.
      m_lock.EnterWriteLock();
      try
      {
        m_items.CopyTo(array, arrayIndex);
      }
      finally
      {
        if (m_lock.IsWriteLockHeld) m_lock.ExitWriteLock();
      }
    }

    /// <summary>
    /// Same effect as LockAndReplace(items), but it never calls OnHashSetChanged and returns
    /// nothing.
    /// </summary>
    protected void Reset(IEnumerable<TItem> items)
    {
      m_lock.EnterWriteLock();
      try
      {
        m_items.Clear();
        foreach (var item in items)
        {
          m_items.Add(item);
        }
      }
      finally
      {
        if (m_lock.IsWriteLockHeld) m_lock.ExitWriteLock();
      }
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public virtual IEnumerator<TItem> GetEnumerator()
    {
      TItem[] snapshot;
      m_lock.EnterReadLock();
      try
      {
        snapshot = new TItem[m_items.Count];
        m_items.CopyTo(snapshot);
      }
      finally
      {
        if (m_lock.IsReadLockHeld) m_lock.ExitReadLock();
      }
      foreach (var item in snapshot)
      {
        yield return item;
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Disposes the lock only when called from Dispose, never from the finalizer.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        m_lock?.Dispose();
      }
    }

    ~ConcurrentHashSet() => Dispose(false);
  }

  /// <summary>
  /// Represents the result of a process.
  /// </summary>
  public sealed class ProcessResult
  {
    /// <summary>
    /// Gets a default successful result.
    /// </summary>
    public static ProcessResult OK { get; } = new ProcessResult(0);
    /// <summary>
    /// Gets the exit code.
    /// </summary>
    public int ExitCode { get; }
    /// <summary>
    /// Gets the output text.
    /// </summary>
    public string Output { get; } = string.Empty;
    /// <summary>
    /// Gets the error text, if any.
    /// </summary>
    public string Error { get; } = string.Empty;

    /// <summary>
    /// Initializes a new instance of the <see cref="ProcessResult"/> class with the specified exit code.
    /// </summary>
    /// <param name="exitCode"></param>
    public ProcessResult(int exitCode)
    {
      ExitCode = exitCode;
    }
    /// <summary>
    /// Initializes a new instance of the <see cref="ProcessResult"/> class.
    /// </summary>
    public ProcessResult(int exitCode, string output, string error) : this(exitCode)
    {
      // Output and error are stored as given, so passing null replaces the empty-string defaults.
      Output = output;
      Error = error;
    }
  }

  /// <summary>
  /// Represents a simple progress report.
  /// </summary>
  public class ProgressReport
  {
    /// <summary>
    /// Built through the private constructor: IsComplete is true, the value is 1, the message is
    /// empty and it is not verbose.
    /// </summary>
    public static ProgressReport Complete { get; } = new ProgressReport(true);
    /// <summary>
    /// Gets the progress value.
    /// </summary>
    public float Value { get; protected set; }
    /// <summary>
    /// Gets whether the progress should be verbose.
    /// </summary>
    public bool Verbose { get; protected set; }
    /// <summary>
    /// Gets whether the progress is finished.
    /// </summary>
    public bool IsComplete { get; }
    /// <summary>
    /// Gets the message.
    /// </summary>
    public string Message { get; protected set; } = string.Empty;

    private ProgressReport(bool completed)
    {
      IsComplete = completed;
      // A report that is not complete keeps the default value of 0.
      Value = IsComplete ? 1 : Value;
    }

    /// <summary>
    /// IsComplete stays false here even when the value is 1.
    /// </summary>
    public ProgressReport(float value, string message, bool verbose = false)
    {
      Value = value;
      Message = message;
      Verbose = verbose;
    }
  }
  /// <summary>
  /// Represents a simple progress reporter
  /// </summary>
  public class ProgressReporter : System.IProgress<ProgressReport>
  {
    public bool Verbose { get; protected set; }

    public ProgressReporter(bool verbose = false)
    {
      Verbose = verbose;
    }
    public virtual void Report(ProgressReport report)
    {
      // A verbose report sent to a non-verbose reporter is dropped.
      if (IsSilent(report)) return;
      // The value is scaled to a rounded whole percentage and right-aligned in three characters.
      // For example, 0.456 prints " 46% - msg", while 0.998 rounds to 100 and prints the
      // completion line.
      var percentage = Convert.ToInt32(report.Value * 100);
      if (percentage < 100)
      {
        WriteLine($"{percentage,3}% - {report.Message}");
      }
      else
      {
        WriteLine($"100% - Complete");
      }
    }

    protected bool IsSilent(ProgressReport report)
    {
      return !Verbose && report.Verbose;
    }
    /// <summary>
    /// Override to send the lines somewhere other than the console.
    /// </summary>
    protected virtual void WriteLine(string text)
    {
      Console.WriteLine(text);
    }
  }

  /// <summary>
  /// Represents the result of an operation.
  /// </summary>
  public class Result
  {
    /// <summary>
    /// Gets a value indicating whether the operation was successful.
    /// </summary>
    public bool Success { get; private set; }
    /// <summary>
    /// Gets a value indicating whether the operation has failed.
    /// </summary>
    public bool Failure => Success is false;
    /// <summary>
    /// Gets the exception that occurred, if any.
    /// </summary>
    public Exception Exception { get; }
    /// <summary>
    /// Gets the optional message.
    /// </summary>
    public string Message { get; private set; } = string.Empty;

    /// <summary>
    /// Gets an instance of a successful result.
    /// </summary>
    public static Result Ok { get; } = new Result(true, string.Empty);

    /// <summary>
    /// Initializes a new instance of the <see cref="Result"/> class.
    /// </summary>
    protected Result(bool success, string message, Exception exception = null)
    {
      // A null message becomes empty, so ToString can always start from Message.
      Success = success;
      Message = message ?? string.Empty;
      Exception = exception;
    }
    /// <summary>
    /// Initializes a new instance of the <see cref="Result"/> class.
    /// </summary>
    protected Result(string message, Exception exception = null) : this(false, message, exception)
    { }

    /// <summary>
    /// Initializes a new instance of the <see cref="Result"/> class.
    /// </summary>
    protected Result(Result result)
    {
      // Copies all three fields, so the copy reports the same outcome as the source result.
      Success = result.Success;
      Message = result.Message;
      Exception = result.Exception;
    }

    public static Result Succeed(string message) => new Result(true, message);
    /// <summary>
    /// Throws when given a failed result, so the copy is always a success.
    /// </summary>
    public static Result SucceedWith(Result result) => result.Failure ? throw new Exception("Can not succeed with a failed result") : new Result(result);
    public static Result Fail(string message, Exception exception = null) => new Result(false, message, exception);
    /// <summary>
    /// Throws when given a successful result, so the copy is always a failure.
    /// </summary>
    public static Result FailWith(Result result) => result.Success ? throw new Exception("Can not fail with a successful result") : new Result(result);
    /// <summary>
    /// Lets a caller write "return result.Return(out res);" to hand back both the flag and this
    /// same instance.
    /// </summary>
    public bool Return(out Result res)
    {
      res = this;
      return Success;
    }
    public static bool Return(bool result, string message, out Result res, Exception exception = null)
    {
      // On success the shared Ok instance is returned and the message is dropped; only a failure
      // keeps the message and the exception.
      res = result ? Ok : Fail(message, exception);
      return result;
    }
    public static bool ReturnOk(out Result res)
    {
      res = Ok;
      return true;
    }
    public static bool ReturnFail(string message, out Result res, Exception exception = null)
    {
      res = new Result(false, message, exception);
      return false;
    }

    public void OnFail(Action<Result> action)
    {
      // Runs the action only for failures and passes it this instance.
      if (Failure) action(this);
    }

    public override string ToString()
    {
      var buffer = new StringBuilder(Message);
      if (Failure)
      {
        // For a failure with an exception, the message is followed by a line break and the
        // exception's own text; successes show only the message.
        if (Exception is Exception e)
        {
          buffer.AppendLine();
          buffer.AppendLine($"{e}");
        }
      }
      return buffer.ToString();
    }
  }
}

/*
 * Models the progress of a long operation as immutable state objects, together with a status
 * holder that swaps them. ProgressStatus starts in a ready state. BeginInit moves it to a state at
 * 0, BeginStep and EndStep replace it with new states carrying a value and a message, and EndInit
 * finishes with a ready state, or with an errored state when diagnostics are given. Every swap
 * goes through ChangeState, which stores the new state first and then calls the OnStateChanged
 * hook with the previous state, logging any exception the hook throws instead of passing it on.
 */
using System;
using System.Collections.Generic;
using Rhino.Runtime.Code.Diagnostics;

namespace Rhino.Runtime.Code
{
  /// <summary>
  /// Event arguments for progress states.
  /// </summary>
  public sealed class ProgressChangedEventArgs : EventArgs
  {
    /// <summary>
    /// Gets the previous state that has been changed.
    /// </summary>
    public IProgressState PreviousState { get; }
    /// <summary>
    /// Carries the replaced state; the new state is already in the owner's Progress by the time
    /// handlers run.
    /// </summary>
    public ProgressChangedEventArgs(IProgressState prevStatus)
    {
      PreviousState = prevStatus;
    }
  }


  /// <summary>
  /// Represents an errored progress state.
  /// </summary>
  public class ProgressErroredState : ProgressState
  {
    /// <summary>
    /// Gets the collection of diagnostics associated with the progress state.
    /// </summary>
    public ICollection<Diagnostic> Diagnostics { get; } = new HashSet<Diagnostic>();
    /// <summary>
    /// Initializes a new instance of the <see cref="ProgressErroredState"/> class with the specified message.
    /// </summary>
    public ProgressErroredState(string message) : base(1f, message)
    {
    }
  }

  /// <summary>
  /// Represents a ready progress state.
  /// </summary>
  public class ProgressReadyState : ProgressState
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ProgressReadyState"/> class with the specified message.
    /// </summary>
    public ProgressReadyState(string message) : base(1f, message)
    {
    }
  }

  /// <summary>
  /// Represents a progress state that doesn't block the host application.
  /// </summary>
  public class ProgressState : IProgressState
  {
    /// <summary>
    /// Gets the current value.
    /// </summary>
    public float Value { get; } = -1f;
    /// <summary>
    /// Gets the message.
    /// </summary>
    public string Message { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ProgressState"/> class with the specified progress and message.
    /// </summary>
    /// <param name="progress">Value between 0 and 1.</param>
    public ProgressState(float progress, string message)
    {
      // The value is stored without any range check; a null message becomes empty.
      Value = progress;
      Message = message ?? string.Empty;
    }
  }

  /// <summary>
  /// Represents the status of a process.
  /// </summary>
  public abstract class ProgressStatus<TOwner> : IProgressStatus
  {
    /// <summary>
    /// Gets a value indicating whether the operation is ready.
    /// </summary>
    public bool IsReady => Progress is ProgressReadyState;
    /// <summary>
    /// Gets a value indicating whether the operation has errored.
    /// </summary>
    public bool IsErrored => Progress is ProgressErroredState;
    /// <summary>
    /// Gets a value indicating whether the operation is complete.
    /// </summary>
    public bool IsComplete => IsReady && Progress.Value == 1f || IsErrored;

    /// <summary>
    /// Gets the overall progress.
    /// </summary>
    public IProgressState Progress { get; protected set; } = new ProgressReadyState(string.Empty);

    /// <summary>
    /// Used only to name the owner in the log line written when a state-change hook throws.
    /// </summary>
    protected readonly TOwner m_owner;
    /// <summary>
    /// Never cleared, so BeginInit takes effect only on its first call per instance; BeginInit
    /// clears _endInit so that one more EndInit can apply.
    /// </summary>
    private bool _beginInit;
    private bool _endInit;

    protected ProgressStatus(TOwner owner)
    {
      m_owner = owner;
    }

    /// <summary>
    /// Does the prep at the start of overall operation.
    /// </summary>
    public void BeginInit()
    {
      BeginInit(string.Empty);
    }
    /// <summary>
    /// Does the prep at the start of overall operation, with a message.
    /// </summary>
    public void BeginInit(string message)
    {
      if (_beginInit) return;
      BeginStep(message, 0f);
      _beginInit = true;
      _endInit = false;
    }
    public void BeginStep(string message, float progress)
    {
      // Does not check the begin and end flags, so a step can replace the state even after
      // EndInit.
      ChangeState(Progress, new ProgressState(progress, message));
    }

    public void EndStep(string message)
    {
      // Keeps the current value and changes only the message.
      ChangeState(Progress, new ProgressState(Progress.Value, message));
    }

    /// <summary>
    /// Does the finisihing work at the end of overall operation.
    /// </summary>
    public void EndInit()
    {
      EndInit(string.Empty);
    }
    /// <summary>
    /// Does the finisihing work at the end of overall operation, with a message.
    /// </summary>
    public void EndInit(string message)
    {
      // Ignored once an end has been recorded; only the first BeginInit clears that flag.
      if (_endInit) return;
      if (message is null) throw new ArgumentNullException(nameof(message));
      var from = Progress;
      var to = new ProgressReadyState(message);
      ChangeState(from, to);
      _endInit = true;
    }

    /// <summary>
    /// Does the finisihing work at the end of overall operation, with a message and diagnostics.
    /// </summary>
    public void EndInit(string message, Diagnostic diagnostic)
    {
      // Always ends in the errored state, because the single diagnostic is wrapped in an array.
      if (diagnostic is null) throw new ArgumentNullException(nameof(diagnostic));
      EndInit(message, new[] { diagnostic });
    }

    /// <summary>
    /// Does the finisihing work at the end of overall operation, with a message and multiple diagnostics.
    /// </summary>
    public void EndInit(string message, IEnumerable<Diagnostic> diagnostics)
    {
      if (_endInit) return;
      if (message is null) throw new ArgumentNullException(nameof(message));
      if (diagnostics is null) throw new ArgumentNullException(nameof(diagnostics));
      // Only a non-empty collection produces ProgressErroredState; an empty one, such as
      // EndInit("done", new Diagnostic[0]), ends in the ready state.
      var from = Progress;
      IProgressState to;
      if (diagnostics is null)
      {
        to = new ProgressReadyState(message);
      }
      else
      {
        var errored = new ProgressErroredState(message);
        foreach (var diagnostic in diagnostics)
        {
          errored.Diagnostics.Add(diagnostic);
        }
        to = errored.Diagnostics.Count > 0 ? (IProgressState)errored : new ProgressReadyState(message);
      }
      ChangeState(from, to);
      _endInit = true;
    }

    protected virtual void OnStateChanged(ProgressChangedEventArgs args) { }

    private void ChangeState(IProgressState from, IProgressState to)
    {
      // The new state is stored before the hook runs, so a hook that throws cannot leave the old
      // state in place.
      Progress = to;
      try
      {
        OnStateChanged(new ProgressChangedEventArgs(from));
      }
      catch (Exception ex)
      {
        // The error is logged and swallowed, so a faulty hook never stops an EndInit from setting
        // its flag.
        RhinoCode.Logger.Error($"Error updating \"{m_owner}\" state | {ex}");
      }
    }
  }
}

using System;

using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Platform {
  /// <summary>
  /// The PauseContext encompasses all of the information required as a context for
  /// requesting a pause in execution.
  /// </summary>
  public sealed class PauseContext {
    /// <summary>
    /// The Identity of the Context, which can be used later when tryign to resume.
    /// This is a per-pause context identity, so use it when requesting a resume.
    /// </summary>
    public Guid Id { get; } = Guid.NewGuid();

    /// <summary>
    /// The message that is being attempted to be paused with. This is generally
    /// something people will want to know, and so try to make it good.
    /// </summary>
    public string Message { get; }

    /// <summary>
    /// The description of what may be done to resume, generally, platforms are
    /// required to provide something meaningful here, and its fundamentally
    /// a constant across all runs.
    /// </summary>
    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// The Context Options that are being displayed to the user. We pre-populate back with
    /// actions (and provide defaults),  we then take the underlying string value
    /// and use whatever the base of the context is using, as the index and
    /// initialize it on the options
    /// </summary>
    public ContextOptions Options { get; } = new ContextOptions();

    /// <summary>
    /// Initializes the pause context with the given values.
    /// </summary>
    public PauseContext(string message) : base() {
      if (string.IsNullOrEmpty(message)) { throw new ArgumentNullException("message"); }

      Message = message;
    }

    /// <summary>
    /// Initializes the pause context with the given values.
    /// </summary>
    public PauseContext(Guid id, string message) : this(message) {
      if (id == Guid.Empty) { throw new ArgumentException("id can not be empty"); }

      Id = id;
    }
  }
}

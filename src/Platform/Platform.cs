using System;
using System.Collections.Generic;

using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Execution.Debugging;

namespace Rhino.Runtime.Code.Platform {
  public abstract class Platform : IPlatform
  {
    /// <summary>
    /// Returns the identity of the Platform itself.
    /// </summary>
    public abstract PlatformIdentity Id { get; }

    protected Platform() {
      Status = new PlatformStatus(this);
    }

    #region IPlatformStatus

    //Sealed to ensure we can get away with providing a connection to it in the constructor.
    protected sealed class PlatformStatus : ProgressStatus<IPlatform>, IPlatformStatus {
      public PlatformStatus(IPlatform platform) : base(platform) { }

      public event PlatformStatusEventHandler StatusChanged;

      protected override void OnStateChanged(ProgressChangedEventArgs args) {
        if (StatusChanged != null) StatusChanged(m_owner, args);
        base.OnStateChanged(args);
      }
    }

    IPlatformStatus IPlatform.Status { get { return this.Status; } }
    protected PlatformStatus Status { get; }

    #endregion IPlatformStatus

    #region Extensions

    public virtual PlatformOptions Options { get; } = new PlatformOptions();
    #endregion Extensions

    #region Documents and Output.

    /// <summary>
    /// Gets the current platform document from an environment, may be null.
    /// </summary>
    public abstract IPlatformDocument ActiveDocument { get; }

    /// <summary>
    /// References to required libraries, executables, assemblies tha the platform needs
    /// to function, or be loadable at compile time. Note that this is not a path to a Reference,
    /// simply an identifier of a reference, such as the path or the assemblies name.
    /// </summary>
    public abstract IEnumerable<CompileReference> References { get; }

    /// <summary>
    /// Platforms can override the Reference filters, to support compilers that do not yet understand
    /// how to use packaged references. This is a temporary fix, until we can move everything over to
    /// be a Reference system. Default is just references are fine.
    /// </summary>
    public abstract IEnumerable<IStorageExtensionFilter> ReferenceFilters { get; }

    public abstract IEnumerable<EditorLibrary> EditorLibraries { get; }

    /// <summary>
    /// Returns a list of convert that should be used when invoking this method.
    /// </summary>
    public abstract IEnumerable<IParamValueConverter> Converters { get; }

    /// <summary>
    /// A list of guards to be applied during execution. From these, you can check that
    /// projects conform to certain rules regarding their environment, validity or anything
    /// else that should be used as a pre or post check.
    /// </summary>
    public abstract IEnumerable<CompileGuard> GetCompileGuards(BuildKind buildKind);

    /// <summary>
    /// Attempts to locate a path where a given name can be found, if available.
    /// When a name can be found in the framework, this will attempt to return
    /// the fully qualified path, otherwise, and unsuccesfull load will result in
    /// the methods return false.
    /// </summary>
    public abstract bool TryGetAssemblyPath(string name, out string path);

    /// <summary>
    /// When writing a standard message to the output, this will be called
    /// so that any platform can write the path to the output location.
    /// </summary>
    public abstract void Write(string text);

    /// <summary>
    /// When standard output is needed, this writes the text to the Error output
    /// in such a way that the Platform Library can easily and conveniently find
    /// it, similar to a user action.
    /// </summary>
    public abstract void WriteError(string text);

    /// <summary>
    /// Requests a pause in execution using the given context.
    /// </summary>
    public abstract void Pause(PauseContext context);

    /// <summary>
    /// Resumes a paused execution.
    /// </summary>
    public abstract void Resume();

    /// <summary>
    /// Creates the debug controls of the platform.
    /// </summary>
    public abstract IDebugControls CreateDebugControls();

    #endregion Documents and Output.

    #region Events

    /// <summary>
    /// Platform is finish loading, host is setup, elements are injected and partitions are created.
    /// </summary>
    public event PlatformEventHandler Loaded;

    /// <summary>
    /// Platform is completely finished loading, and ready to run code.
    /// </summary>
    public event PlatformEventHandler Idle;

    /// <summary>
    /// The Environment is being unloaded, and should shutdown.
    /// </summary>
    public event PlatformEventHandler Unloaded;

    /// <summary>
    /// An Error was raised in Code beyond that of a RunException, and that should
    /// likely be handled, raised, or logged.
    /// </summary>
    public event PlatformExceptionHandler Errored;

    /// <summary>
    /// Informing that the environment is loaded.
    /// </summary>
    protected void OnLoaded() {
      if (Loaded != null) Loaded(this);
    }

    /// <summary>
    /// Informing that the environment is idle.
    /// </summary>
    protected void OnIdle() {
      if (Idle != null) Idle(this);
    }

    /// <summary>
    /// Informing that the environment is unloaded. This functionlity exists at
    /// this level to allow for the option of checking the state, first.
    /// </summary>
    protected void OnUnloaded() {
      Status.BeginStep(string.Format("Platform \"{0}\" unloading", Id), 0f);
      if (Unloaded != null) Unloaded(this);
      Status.EndStep(string.Format("Platform \"{0}\" unloaded", Id));
    }

    /// <summary>
    /// Informing that an error occured.
    /// </summary>
    protected void OnErrored(PlatfromErrorArgs args) {
      if (Errored != null) Errored(this, args);
    }

    #endregion Events

    #region Environment Helpers

    public void WriteLine(string text) {
      Write(text + Environment.NewLine);
    }

    /// <summary>
    /// Returns the telemetry of the platform, may be null.
    /// </summary>
    public virtual ITelemetry Telemetry { get; }

    #endregion
  }
}

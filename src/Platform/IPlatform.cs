/*
 * Describes the host platform scripts run in. It raises Loaded, Idle, Unloaded and Errored events,
 * and it writes plain and error output. It also pauses and resumes with a PauseContext and exposes
 * the active document. Finally, it supplies references, reference filters, editor libraries,
 * converters, debug controls and telemetry.
 */
using System.Collections.Generic;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Storage;
using System;

namespace Rhino.Runtime.Code.Platform
{
    public delegate void PlatformEventHandler(IPlatform platform);
    public delegate void PlatformStatusEventHandler(IPlatform platform, ProgressChangedEventArgs args);
    public delegate void PlatformExceptionHandler(IPlatform platform, PlatfromErrorArgs args);

    /// <summary>
    /// Names where a platform error arose: an event handler or the display.
    /// </summary>
    public enum PlatfromErrorSource { EventHandler, Display }

    public interface IPlatform
    {
        PlatformIdentity Id { get; }
        PlatformOptions Options { get; }
        IPlatformStatus Status { get; }
        event PlatformEventHandler Loaded;
        event PlatformEventHandler Idle;
        event PlatformEventHandler Unloaded;
        event PlatformExceptionHandler Errored;
        /// <summary>
        /// Returns a bool saying whether a path was found for the assembly name, handing the path
        /// out.
        /// </summary>
        bool TryGetAssemblyPath(string name, out string path);
        void Write(string text);
        void WriteLine(string text);
        void WriteError(string text);
        void Pause(PauseContext context);
        void Resume();
        IPlatformDocument ActiveDocument { get; }
        IEnumerable<CompileReference> References { get; }
        IEnumerable<IStorageExtensionFilter> ReferenceFilters { get; }
        IEnumerable<EditorLibrary> EditorLibraries { get; }
        IEnumerable<IParamValueConverter> Converters { get; }
        /// <summary>
        /// Compile guards are requested per BuildKind, so each kind of build can receive its own
        /// set.
        /// </summary>
        IEnumerable<CompileGuard> GetCompileGuards(BuildKind buildKind);
        IDebugControls CreateDebugControls();
        ITelemetry Telemetry { get; }
    }
}

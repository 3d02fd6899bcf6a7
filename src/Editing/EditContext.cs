/*
 * Base class for one editing session linking a Code object, a UI control and an optional language
 * support. Control edits update Code.Text through WithReset_UpdateCodeText, which restarts a 500
 * ms timer whose Elapsed handler stops it and starts DiagnoseAsync, so diagnosis waits for a pause
 * in typing. The Options setter merges incoming options and passes only changed settings to the
 * control's abstract Set*Async methods. Diagnose, format and complete each run only when both the
 * option and the support capability allow, on a thread-pool task that logs support exceptions
 * instead of rethrowing them.
 */
using Rhino.Runtime.Code.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Timer = System.Timers.Timer;

namespace Rhino.Runtime.Code.Editing
{
    /// <summary>
    /// Covariant in TControl, so a context for a derived control type can be used where one for a
    /// base control type is expected.
    /// </summary>
    public interface IEditContext<out TControl> : IDisposable
    {
        event EventHandler<EditorContextMenuEventArgs> ContextMenu;

        Code Code { get; }
        TControl Control { get; }
        IEditorSupport Support { get; }
        EditorOptions Options { get; set; }

        Task SetTextAsync(string text);
        Task GotoAsync(int lineNo, int colNo);
        Task FindAsync(Regex regex);

        Task<IEnumerable<Diagnostic>> DiagnoseAsync();
        Task<IEnumerable<Diagnostic>> DiagnoseAsync(EditorDiagnoseOptions options);

        Task<string> FormatAsync();
        Task<string> FormatAsync(EditorFormatOptions options);

        Task<IEnumerable<string>> HoverAsync(int position);

        Task<IEnumerable<string>> CompleteAsync(int position);
    }

    public abstract class EditContext<TControl> : IEditContext<TControl>
    {
        public abstract event EventHandler<EditorContextMenuEventArgs> ContextMenu;

        public Code Code { get; }
        public TControl Control { get; protected set; }
        public IEditorSupport Support { get; }

        /// <summary>
        /// Created only when Support reports diagnostics; otherwise null, and every use checks for
        /// that.
        /// </summary>
        private readonly Timer _diagTimer;
        /// <summary>
        /// Guards _diagToken, which DiagnoseAsync and Dispose replace and cancel from different
        /// threads.
        /// </summary>
        private readonly object _tokensLock = new object();
        private CancellationTokenSource _diagToken;
        private EditorOptions _options;

        public EditContext(Code code, IEditorSupport support, EditorOptions options)
        {
            Code = code;
            Support = support;
            // Goes through the Options setter, so overridden Set*Async methods can run here,
            // before the derived constructor body has run.
            Options |= options;

            if (Support != null)
            {
                Support.Initialize();
                if (Support != null && Support.Capabilities.Diagnostics)
                {
                    // A 500 ms quiet period: edits restart it and OnDelayedEditElapsed stops it,
                    // so diagnosis runs once after typing pauses.
                    _diagTimer = new Timer(500);
                    _diagTimer.Elapsed += OnDelayedEditElapsed;
                }
            }
        }

        public abstract Task SetTextAsync(string text);
        public abstract Task GotoAsync(int lineNo, int colNo);
        public abstract Task FindAsync(Regex regex);

        protected abstract Task SetThemeAsync(EditorTheme theme);
        protected abstract Task SetFontAsync(EditorFont font);
        protected abstract Task SetWhiteSpacesAsync(bool whitespaces);
        protected abstract Task SetMiniMapAsync(bool minimap);

        #region Code Properties

        private void OnDelayedEditElapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping first keeps the auto-resetting timer from firing again every 500 ms;
            // diagnosis then runs fire-and-forget on the timer's thread.
            _diagTimer.Stop();
            _ = DiagnoseAsync();
        }

        protected void CodeContentChanged()
        {
            // The empty action means Code already holds the new text, so only the diagnosis delay
            // is restarted.
            WithReset_UpdateCodeText(() =>
            {
            });
        }

        protected void ControlContentChanged(CodePatch cc)
        {
            WithReset_UpdateCodeText(() =>
            {
                Code.Text.Patch(cc);
            });
        }

        protected void ControlContentChanged(string text)
        {
            WithReset_UpdateCodeText(() =>
            {
                Code.Text.Update(text);
            });
        }

        private void WithReset_UpdateCodeText(Action changeCode)
        {
            if (_diagTimer != null)
            {
                // Stop then Start resets the countdown: edits at 0, 300 and 600 ms give one
                // diagnosis near 1100 ms.
                _diagTimer.Stop();
                changeCode();
                _diagTimer.Start();
                return;
            }
        
            changeCode();
        }

        #endregion

        #region Options

        protected abstract void DisposeControl();

        public EditorOptions Options
        {
            get { return _options; }
            set
            {
                // Copy taken before merging, so each setting is compared with its old value; only
                // changed, non-null settings reach the control, and the returned tasks are not
                // awaited.
                var prev = new EditorOptions(_options);
                _options |= value;

                if (_options.Theme != null && _options.Theme != prev.Theme)
                    SetThemeAsync(_options.Theme.Value);

                if (_options.Font != null && _options.Font != prev.Font)
                    SetFontAsync(_options.Font.Value);

                if (_options.WhiteSpaces != null && _options.WhiteSpaces != prev.WhiteSpaces)
                    SetWhiteSpacesAsync(_options.WhiteSpaces.Value);

                if (_options.MiniMap != null && _options.MiniMap != prev.MiniMap)
                    SetMiniMapAsync(_options.MiniMap.Value);

                if (_options.Diagnostics != null && _options.Diagnostics != prev.Diagnostics)
                    Task.Run(() => DiagnoseAsync());
            }
        }

        #endregion

        #region Support

        public virtual async Task<IEnumerable<Diagnostic>> DiagnoseAsync()
        {
            // Uses the options' DiagnoseOptions, or a default instance when unset.
            return await DiagnoseAsync(Options.DiagnoseOptions.GetValueOrDefault());
        }

        public virtual async Task<IEnumerable<Diagnostic>> DiagnoseAsync(EditorDiagnoseOptions options)
        {
            // Starts as an empty list, so disabled, failed or cancelled runs return no diagnostics
            // rather than null.
            IEnumerable<Diagnostic> diags = new List<Diagnostic>();
            var optDiags = Options.Diagnostics.GetValueOrDefault();
            var suppDiags = Support != null && Support.Capabilities.Diagnostics;
            if (optDiags && suppDiags)
            {
                CancellationToken token;
                // Each call cancels the previous run's token, so only the newest run writes
                // Code.Diagnostics.
                lock (_tokensLock)
                {
                    if (_diagToken != null)
                    {
                        _diagToken.Cancel();
                        _diagToken.Dispose();
                    }

                    _diagToken = new CancellationTokenSource();
                    token = _diagToken.Token;
                }

                try
                {
                // Passing the token lets a run cancelled before it starts skip Support.Diagnose;
                // the resulting OperationCanceledException is swallowed below.
                await Task.Run(() =>
                {
                    var localToken = token;

                    try
                    {
                        diags = Support.Diagnose(Code, options, localToken);
                        // A run superseded while Support.Diagnose was working leaves
                        // Code.Diagnostics alone, though its results still go back to its own
                        // caller.
                        if (!localToken.IsCancellationRequested)
                            Code.Diagnostics = diags.ToList();
                    }
                    catch (Exception e)
                    {
                        // Support errors are logged and swallowed; the caller then gets the empty
                        // list.
                        RhinoCode.Logger.Error("Error calling diagnose on language support | " + e.Message + "\n" + e.StackTrace);
                    }

                }, token);
                }
                catch (OperationCanceledException)
                {
                }
                
                return diags;
            }

            // Clean out diagnostics if we shouldn't be doing them.
            if (Code.Diagnostics.Count > 0)
                Code.Diagnostics = new List<Diagnostic>();

            return diags;
        }

        public virtual async Task<string> FormatAsync()
        {
            return await FormatAsync(Options.FormatOptions.GetValueOrDefault());
        }

        public virtual async Task<string> FormatAsync(EditorFormatOptions options)
        {
            string formattedCode = null;

            bool optFormat = Options.Formatting.GetValueOrDefault();
            bool suppFormat = Support != null && Support.Capabilities.Formatting;
            if (optFormat && suppFormat)
            {
                await Task.Run(() =>
                {
                    try
                    {
                        // Called with CancellationToken.None, so a started format always runs to
                        // completion.
                        formattedCode = Support.Format(Code, options, CancellationToken.None);
                    }
                    catch (Exception e)
                    {
                        RhinoCode.Logger.Error("Error calling format on language support | " + e.Message + "\n" + e.StackTrace);
                    }
                });

                // Null, from a support that returned nothing or threw, leaves Code.Text unchanged
                // and is returned as is.
                if (formattedCode != null)
                    Code.Text.Update(formattedCode);
            }

            return formattedCode;
        }

        public virtual async Task<IEnumerable<string>> HoverAsync(int position)
        {
            // Returns an empty list without consulting Support; subclasses override to supply
            // hover text.
            return new List<string>();
        }

        public virtual async Task<IEnumerable<string>> CompleteAsync(int position)
        {
            IEnumerable<string> completions = new List<string>();

            bool optComplete = Options.Completion.GetValueOrDefault();
            bool suppComplete = Support != null && Support.Capabilities.Completion;
            if (optComplete && suppComplete)
            {
                await Task.Run(() =>
                {
                    try
                    {
                        // A null result from Support.Complete stays null, so callers can receive
                        // null here; an exception instead leaves the empty list.
                        completions = Support.Complete(Code, position)?.ToList();
                    }
                    catch (Exception e)
                    {
                        RhinoCode.Logger.Error("Error calling autocomplete on language support | " + e.Message + "\n" + e.StackTrace);
                    }                
                });
            }

            return completions;
        }

        #endregion

        #region Dispose

        public void Dispose()
        {
            // The timer stops first so it cannot start another diagnosis during teardown; the
            // pending run is then cancelled, the support shut down, and the control disposed last.
            if (_diagTimer != null)
            {
                _diagTimer.Stop();
                _diagTimer.Dispose();
            }

            lock (_tokensLock)
            {
                _diagToken?.Cancel();
                _diagToken?.Dispose();
                _diagToken = null;
            }

            if (Support != null)
                Support.Shutdown();

            DisposeControl();
        }

        #endregion
    }
}

/*
 * Binds one Code object to an editor widget and routes the language features (diagnose, format,
 * hover, completion and signature completion) through the language's Support object. Each feature
 * call builds a SupportRequest on the calling thread, runs the support call with Task.Run, logs
 * any exception, and uses the result only if the call succeeded and its token was not cancelled by
 * the time it finished. Each feature draws its tokens from its own AutoTokenSource. SetOptions and
 * SetTheme compare the new settings with the previous ones and forward only changed, non-null
 * values to abstract setters that a derived class implements for its widget. Dispose releases the
 * five token sources before calling the virtual Dispose(bool).
 */
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Text;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Rhino.Runtime.Code.Editing
{
  /// <summary>
  /// TWidget is constrained to a class so the explicit GetWidget&lt;TW&gt; can return null when the
  /// cast fails. TCode fixes the static type of the Code property.
  /// </summary>
  public abstract class CodeEditContext<TWidget, TCode> : ICodeEditContext
    where TWidget: class
    where TCode: Code
  {
    public EditorIdentity Id { get; }

    protected EditorOptions m_options;
    protected EditorTheme m_theme;

    /// <summary>
    /// Support is read from Code.Language once, in the constructor. If the language's Support
    /// changes later, this context does not see it, and the Can* checks use this captured value.
    /// </summary>
    protected readonly bool m_hasSupport;
    protected readonly ISupport m_support;
    /// <summary>
    /// There is one token source per feature, so a hover request draws from a different source than
    /// a diagnose or completion request.
    /// </summary>
    protected readonly AutoTokenSource m_diagTask = new AutoTokenSource();
    protected readonly AutoTokenSource m_formatTask = new AutoTokenSource();
    protected readonly AutoTokenSource m_hoverTask = new AutoTokenSource();
    protected readonly AutoTokenSource m_completeTask = new AutoTokenSource();
    protected readonly AutoTokenSource m_completeSigTask = new AutoTokenSource();

    /// <summary>
    /// The constructor reads Code.Language.Support, so code and its Language must be non-null when
    /// the context is built.
    /// </summary>
    public CodeEditContext(EditorIdentity id, TCode code, EditorOptions options, EditorTheme theme)
    {
      Id = id;
      Code = code;
      m_options = options;
      m_theme = theme;

      m_support = Code.Language.Support;
      m_hasSupport = m_support != null;
    }

    #region IEditContext Impl.
    /// <summary>
    /// Returns null instead of throwing when the widget is not a TW.
    /// </summary>
    TW IEditContext.GetWidget<TW>()
    {
      if(GetWidget() is TW widget)
        return widget;

      return null;
    }
    #endregion

    #region Events

    public event EditContextHandler<EditorContextMenuEventArgs> ContextMenu;
    public event EditContextHandler<EditorContextOpenCodeArgs> OpenCode;
    public event EditContextHandler<EditorContextErrorExpandedArgs> ErrorExpanded;

    #endregion

    #region ICodeEditContext Impl.
    /// <summary>
    /// A null setting in the new options leaves the editor unchanged. For example, going from
    /// LineNumbers true to null makes no call, while going from true to false calls
    /// SetLineNumbers(false). The setters are awaited one after another, in the order written here.
    /// </summary>
    public async Task SetOptions(EditorOptions options)
    {
      EditorOptions prevOpts = m_options;
      m_options = options;

      if(m_options.LineNumbers is not null && m_options.LineNumbers != prevOpts.LineNumbers)
        await SetLineNumbers(m_options.LineNumbers.Value);
      if(m_options.WhiteSpaces is not null && m_options.WhiteSpaces != prevOpts.WhiteSpaces)
        await SetWhiteSpaces(m_options.WhiteSpaces.Value);
      if(m_options.WhiteSpaceIndent is not null && m_options.WhiteSpaceIndent != prevOpts.WhiteSpaceIndent)
        await SetWhiteSpaceIndents(m_options.WhiteSpaceIndent.Value);
      if(m_options.WhiteSpaceIndentSize is not null && m_options.WhiteSpaceIndentSize != prevOpts.WhiteSpaceIndentSize)
        await SetWhiteSpaceIndentSize(m_options.WhiteSpaceIndentSize.Value);
      if(m_options.IndentationGuides is not null && m_options.IndentationGuides != prevOpts.IndentationGuides)
        await SetIndentationGuides(m_options.IndentationGuides.Value);
      if(m_options.MiniMap is not null && m_options.MiniMap != prevOpts.MiniMap)
        await SetMiniMap(m_options.MiniMap.Value);

      // SetDiagnostics also runs when only DiagnoseOptions changed and the flag is set. In that
      // case it runs before DiagnoseOptionsChanged, which the later check also calls.
      if(m_options.Diagnostics is not null && m_options.Diagnostics != prevOpts.Diagnostics)
        await SetDiagnostics(m_options.Diagnostics.Value);
      else if(m_options.Diagnostics is not null && m_options.DiagnoseOptions != prevOpts.DiagnoseOptions)
        await SetDiagnostics(m_options.Diagnostics.Value);
      if(m_options.Completion is not null && m_options.Completion != prevOpts.Completion)
        await SetCompletion(m_options.Completion.Value);

      // These hooks run whenever the sub-options differ from the previous ones, whether or not the
      // matching feature flag is set.
      if(m_options.DiagnoseOptions != prevOpts.DiagnoseOptions)
        await DiagnoseOptionsChanged();
      if(m_options.FormatOptions != prevOpts.FormatOptions)
        await FormatOptionsChanged();
      if(m_options.HoverOptions != prevOpts.HoverOptions)
        await HoverOptionsChanged();
      if(m_options.CompleteOptions != prevOpts.CompleteOptions)
        await CompleteOptionsChanged();
      if(m_options.CompleteSignatureOptions != prevOpts.CompleteSignatureOptions)
        await CompleteSignatureOptionsChanged();
    }

    /// <summary>
    /// The baseline for comparison is a new EditorTheme built from the current theme, taken before
    /// m_theme is replaced.
    /// </summary>
    public async Task SetTheme(EditorTheme theme)
    {
      EditorTheme prevOpts = new EditorTheme(m_theme);
      m_theme = theme;

      if(m_theme.Appearance is not null && prevOpts.Appearance != m_theme.Appearance)
        await SetAppearance(m_theme.Appearance.Value);
      if(m_theme.Font is not null && prevOpts.Font != m_theme.Font)
        await SetFont(m_theme.Font.Value);

      // The three error settings share one SetErrorColors call, which takes no arguments. It runs
      // once if any of them changed to a non-null value.
      if((m_theme.ErrorMessage is not null && prevOpts.ErrorMessage != m_theme.ErrorMessage) ||
         (m_theme.ErrorMarker is not null && prevOpts.ErrorMarker != m_theme.ErrorMarker) ||
         (m_theme.ErrorLine is not null && prevOpts.ErrorLine != m_theme.ErrorLine))
      {
        await SetErrorColors();
      }
    }
    #endregion

    #region Language Support
    /// <summary>
    /// Derived classes can check these properties first, because the feature methods throw
    /// LanguageFeatureNotSupportedException when the capability is missing.
    /// </summary>
    protected bool CanDiagnose => m_hasSupport && m_support.Capabilities.CanDiagnose;
    protected bool CanFormat => m_hasSupport && m_support.Capabilities.CanFormat;
    protected bool CanHover => m_hasSupport && m_support.Capabilities.CanHover;
    protected bool CanComplete => m_hasSupport && m_support.Capabilities.CanComplete;

    /// <summary>
    /// The public overloads each take the next token from m_diagTask. The protected overload lets a
    /// derived class pass a token it already holds.
    /// </summary>
    public Task Diagnose() => DiagnoseAsync(m_options.DiagnoseOptions, m_diagTask.NextToken());
    public Task Diagnose(DiagnoseOptions options) => DiagnoseAsync(options, m_diagTask.NextToken());
    protected Task DiagnoseAsync(CancellationToken token) => DiagnoseAsync(m_options.DiagnoseOptions, token);
    /// <summary>
    /// Throws when diagnosing is unsupported, even if the Diagnostics option is off.
    /// </summary>
    protected virtual async Task DiagnoseAsync(DiagnoseOptions options, CancellationToken token)
    {
      if(!m_hasSupport || !m_support.Capabilities.CanDiagnose)
        throw new LanguageFeatureNotSupportedException($"{Code.Language.Id} does not support diagnosing code");

      // Comparing with true means a null setting is treated the same as false.
      if(m_options.Diagnostics == true)
      {
        SupportRequest request = CreateSupportRequest();

        (bool success, System.Collections.Generic.IEnumerable<Diagnostics.Diagnostic> diagnostics) = await Task.Run(() =>
        {
          try
          {
            return (true, m_support.Diagnose(request, Code, options));
          }
          catch(Exception e)
          {
            RhinoCode.Logger.Error($"Error calling diagnose on language support | {e.Message}\n{e.StackTrace}");
          }

          return (false, null);
        });

        // The support call is not given the token, so it always runs to the end. Cancellation only
        // decides whether its result is stored. A failed call leaves the existing diagnostics
        // untouched.
        if(success && !token.IsCancellationRequested)
        {
          Code.Diagnostics.Set(diagnostics);
        }
      }
      else if(Code.Diagnostics.Any())
      {
        Code.Diagnostics.Clear();
      }
    }

    public Task Format() => FormatAsync(m_options.FormatOptions, m_formatTask.NextToken());
    public Task Format(FormatOptions options) => FormatAsync(options, m_formatTask.NextToken());
    protected Task FormatAsync(CancellationToken token) => FormatAsync(m_options.FormatOptions, token);
    /// <summary>
    /// Unlike diagnosing, turning formatting off has no effect on existing text.
    /// </summary>
    protected virtual async Task FormatAsync(FormatOptions options, CancellationToken token)
    {
      if(!m_hasSupport || !m_support.Capabilities.CanFormat)
        throw new LanguageFeatureNotSupportedException($"{Code.Language.Id} does not support formatting code");

      if(m_options.Formatting == true)
      {
        SupportRequest request = CreateSupportRequest();

        (bool success, string formatted) = await Task.Run(() =>
        {
          try
          {
            return (true, m_support.Format(request, Code, options));
          }
          catch(Exception e)
          {
            RhinoCode.Logger.Error($"Error calling format on language support | {e.Message}\n{e.StackTrace}");
          }

          return (false, null);
        });

        if(success && !token.IsCancellationRequested)
        {
          // The whole text is replaced with the formatted result.
          Code.Text.Set(formatted);
        }
      }
    }

    protected Task<System.Collections.Generic.IEnumerable<HoverInfo>> HoverAsync(int position) => HoverAsync(position, m_hoverTask.NextToken());
    /// <summary>
    /// Returns an empty sequence when hover is off, when the support call threw, or when the token
    /// was cancelled, so callers cannot tell these cases apart. An unsupported language throws
    /// instead of returning empty.
    /// </summary>
    protected virtual async Task<System.Collections.Generic.IEnumerable<HoverInfo>> HoverAsync(int position, CancellationToken token)
    {
      if(!m_hasSupport || !m_support.Capabilities.CanHover)
        throw new LanguageFeatureNotSupportedException($"{Code.Language.Id} does not support hovering over code");

      if(m_options.Hover == true)
      {
        // The request is built before Task.Run, on the caller's thread.
        SupportRequest request = CreateSupportRequest();

        (bool success, System.Collections.Generic.IEnumerable<HoverInfo> infos) = await Task.Run(() =>
        {
          try
          {
            return (true, m_support.Hover(request, Code, position, m_options.HoverOptions));
          }
          catch(Exception e)
          {
            RhinoCode.Logger.Error($"Error calling hover on language support | {e}");
          }

          return (false, null);
        });

        if(success && !token.IsCancellationRequested)
        {
          return infos;
        }
      }

      return System.Linq.Enumerable.Empty<HoverInfo>();
    }

    protected Task<System.Collections.Generic.IEnumerable<CompletionInfo>> CompleteAsync(int position) => CompleteAsync(position, m_completeTask.NextToken());
    /// <summary>
    /// Follows the same pattern as HoverAsync but is gated by the Completion option, and passes
    /// CompleteOptions to the support call.
    /// </summary>
    protected virtual async Task<System.Collections.Generic.IEnumerable<CompletionInfo>> CompleteAsync(int position, CancellationToken token)
    {
      if(!m_hasSupport || !m_support.Capabilities.CanComplete)
        throw new LanguageFeatureNotSupportedException($"{Code.Language.Id} does not support code completion");

      if(m_options.Completion == true)
      {
        SupportRequest request = CreateSupportRequest();

        (bool success, System.Collections.Generic.IEnumerable<CompletionInfo> infos) = await Task.Run(() =>
        {
          try
          {
            return (true, m_support.Complete(request, Code, position, m_options.CompleteOptions));
          }
          catch(Exception e)
          {
            RhinoCode.Logger.Error($"Error calling complete on language support | {e}");
          }

          return (false, null);
        });

        if(success && !token.IsCancellationRequested)
        {
          return infos;
        }
      }

      return System.Linq.Enumerable.Empty<CompletionInfo>();
    }

    protected Task<System.Collections.Generic.IEnumerable<SignatureInfo>> CompleteSignatureAsync(int position) => CompleteSignatureAsync(position, m_completeSigTask.NextToken());
    /// <summary>
    /// Signature help has no switch of its own. It requires the CanComplete capability and the
    /// Completion option, and is then driven by CompleteSignatureOptions.
    /// </summary>
    protected virtual async Task<System.Collections.Generic.IEnumerable<SignatureInfo>> CompleteSignatureAsync(int position, CancellationToken token)
    {
      if(!m_hasSupport || !m_support.Capabilities.CanComplete)
        throw new LanguageFeatureNotSupportedException($"{Code.Language.Id} does not support code signature completion");

      if(m_options.Completion == true)
      {
        SupportRequest request = CreateSupportRequest();

        (bool success, System.Collections.Generic.IEnumerable<SignatureInfo> infos) = await Task.Run(() =>
        {
          try
          {
            return (true, m_support.CompleteSignature(request, Code, position, m_options.CompleteSignatureOptions));
          }
          catch(Exception e)
          {
            RhinoCode.Logger.Error($"Error calling complete signature on language support | {e}");
          }

          return (false, null);
        });

        if(success && !token.IsCancellationRequested)
        {
          return infos;
        }
      }

      return System.Linq.Enumerable.Empty<SignatureInfo>();
    }

    /// <summary>
    /// These option hooks do nothing by default, so a derived class overrides only the ones its
    /// widget reacts to.
    /// </summary>
    protected virtual Task SetDiagnostics(bool diagnostics) => Task.CompletedTask;
    protected virtual Task SetCompletion(bool completion) => Task.CompletedTask;
    protected virtual Task DiagnoseOptionsChanged() => Task.CompletedTask;
    protected virtual Task FormatOptionsChanged() => Task.CompletedTask;
    protected virtual Task HoverOptionsChanged() => Task.CompletedTask;
    protected virtual Task CompleteOptionsChanged() => Task.CompletedTask;
    protected virtual Task CompleteSignatureOptionsChanged() => Task.CompletedTask;
    #endregion

    #region Internal Utility
    /// <summary>
    /// Each helper raises its event. If no handler is attached, nothing happens.
    /// </summary>
    protected virtual void OnContextMenu(EditorContextMenuEventArgs args) => ContextMenu?.Invoke(args);
    protected virtual void OnOpenCode(EditorContextOpenCodeArgs args) => OpenCode?.Invoke(args);
    /// <summary>
    /// Wraps the template in EditorContextOpenCodeArgs before raising OpenCode.
    /// </summary>
    protected virtual void OnOpenCode(Template template) => OpenCode?.Invoke(new EditorContextOpenCodeArgs(template));
    protected virtual void OnErrorExpanded(EditorContextErrorExpandedArgs args) => ErrorExpanded?.Invoke(args);
    #endregion

    #region Edit Impl.
    public TCode Code { get; }
    Code ICodeEditContext.Code => Code;

    /// <summary>
    /// The explicit GetWidget&lt;TW&gt; is built on this method.
    /// </summary>
    public abstract TWidget GetWidget();

    public abstract Task SetReadOnly(bool readOnly);

    protected abstract Task SetAppearance(Appearance appearance);
    protected abstract Task SetFont(Font font);
    protected abstract Task SetErrorColors();

    protected abstract Task SetLineNumbers(bool linenumbers);
    protected abstract Task SetWhiteSpaces(bool whitespaces);
    protected abstract Task SetWhiteSpaceIndents(bool whitespaceIndents);
    protected abstract Task SetWhiteSpaceIndentSize(int indentSize);
    protected abstract Task SetIndentationGuides(bool indentGuides);
    protected abstract Task SetMiniMap(bool minimap);

    public abstract Task Goto(TextPosition position);
    public abstract Task<TextPosition> GetPosition();

    public abstract Task<string> GetSelected();

    public abstract Task TransformSelectedToCase(TextCasing casing);

    public abstract Task Find(TextSearchCriteria criteria);
    public abstract Task GotoFind(TextPosition position);
    public abstract Task ClearFind();

    public abstract Task Break(TextPosition position);
    public abstract Task BreakWithException(TextPosition position, string message, string description);
    public abstract Task ClearBreak(TextPosition position);
    public abstract Task ClearBreak();

    public abstract Task FoldAll();
    public abstract Task UnfoldAll();
    public abstract Task FoldLevel(int level);
    public abstract Task UnfoldLevel(int level);
    public abstract Task FoldRegions();
    public abstract Task UnfoldRegions();
    #endregion

    #region Methods...

    /// <summary>
    /// Called once for each feature request, on the calling thread, before the work is moved off
    /// it.
    /// </summary>
    protected abstract SupportRequest CreateSupportRequest();


    #endregion

    #region IDisposable Support
    /// <summary>
    /// The token sources are disposed before Dispose(true), so a derived override of Dispose(bool)
    /// runs after they are gone.
    /// </summary>
    public void Dispose()
    {
      m_diagTask.Dispose();
      m_formatTask.Dispose();
      m_hoverTask.Dispose();
      m_completeTask.Dispose();
      m_completeSigTask.Dispose();

      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing) { }
    #endregion
  }
}

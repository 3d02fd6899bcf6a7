/*
 * Records one debugger stop inside a script: which context, thread and frame it belongs to, which
 * event fired, where in the source, and any exception. The static On* factories choose the event
 * and pass through private constructors. These either turn a variable list into results at once or
 * keep a provider that is called on the first evaluation. Results are stored per expression in
 * m_results, which Evaluate and TryGetResult read and HasModifiedResult compares against an
 * earlier frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices.ComTypes;

using Rhino.Runtime.Code.Execution.Debugging;

namespace Rhino.Runtime.Code.Execution
{
  public class ExecFrame : IEquatable<ExecFrame>
  {
    /// <summary>
    /// Supplies a frame's variables on demand; EnsureExecVariableExpressions calls it only while no
    /// result is stored yet.
    /// </summary>
    public delegate IEnumerable<ExecVariable> VariableProvider();

    /// <summary>
    /// Shared instance from the parameterless constructor: every identity property keeps its own
    /// Empty value and there is neither a provider nor results, so Evaluate yields nothing.
    /// </summary>
    public static ExecFrame Empty { get; } = new ExecFrame();

    /// <summary>
    /// Null when the frame was built from a fixed variable list or for an exception; TriggerAt
    /// passes it on to the frames it derives.
    /// </summary>
    protected readonly VariableProvider m_variableProvider;

    /// <summary>
    /// Overloads taking a variable sequence evaluate it now; those taking a VariableProvider defer
    /// until the first evaluation. The sequence must not be null, because the constructor
    /// enumerates it directly.
    /// </summary>
    public static ExecFrame OnCall(ContextIdentity context, ExecThreadId threadId, ExecFrameId frameId, CodeReference reference, IEnumerable<ExecVariable> variables)
    {
      return new ExecFrame(context, ExecEvent.Call, threadId, frameId, reference, variables);
    }

    public static ExecFrame OnCall(ContextIdentity context, ExecThreadId threadId, ExecFrameId frameId, CodeReference reference, VariableProvider variableProvider)
    {
      return new ExecFrame(context, ExecEvent.Call, threadId, frameId, reference, variableProvider);
    }

    public static ExecFrame OnLine(ContextIdentity context, ExecThreadId threadId, ExecFrameId frameId, CodeReference reference, IEnumerable<ExecVariable> variables)
    {
      return new ExecFrame(context, ExecEvent.Line, threadId, frameId, reference, variables);
    }

    public static ExecFrame OnLine(ContextIdentity context, ExecThreadId threadId, ExecFrameId frameId, CodeReference reference, VariableProvider variableProvider)
    {
      return new ExecFrame(context, ExecEvent.Line, threadId, frameId, reference, variableProvider);
    }

    public static ExecFrame OnReturn(ContextIdentity context, ExecThreadId threadId, ExecFrameId frameId, CodeReference reference, IEnumerable<ExecVariable> variables)
    {
      return new ExecFrame(context, ExecEvent.Return, threadId, frameId, reference, variables);
    }

    public static ExecFrame OnReturn(ContextIdentity context, ExecThreadId threadId, ExecFrameId frameId, CodeReference reference, VariableProvider variableProvider)
    {
      return new ExecFrame(context, ExecEvent.Return, threadId, frameId, reference, variableProvider);
    }

    /// <summary>
    /// Exception frames get neither a provider nor results, so Evaluate on them returns nothing.
    /// </summary>
    public static ExecFrame OnException(ContextIdentity context, ExecThreadId threadId, ExecFrameId frameId, CodeReference reference, ExecException exception)
    {
      return new ExecFrame(context, threadId, frameId, reference, exception);
    }

    public static ExecFrame OnException(ContextIdentity context, ExecThreadId threadId, ExecFrameId frameId, CodeReference reference, Exception exception)
    {
      return new ExecFrame(context, threadId, frameId, reference, new ExecException(exception));
    }

    public static ExecFrame OnException(ContextIdentity context, ExecThreadId threadId, ExecFrameId frameId, CodeReference reference, string exceptionId, string exceptionMessage, string exceptionDescription)
    {
      return new ExecFrame(context, threadId, frameId, reference, new ExecException(exceptionId, exceptionMessage, exceptionDescription));
    }

    /// <summary>
    /// Makes a new frame with the same context, thread and frame id but another event and source
    /// position. Only the provider is carried over, so the new frame calls it again for its
    /// variables and starts with no stored results. The exception is not copied.
    /// </summary>
    public ExecFrame TriggerAt(ExecEvent execEvent, CodeReference reference)
    {
      return new ExecFrame(ContextId, execEvent, ThreadId, FrameId, reference, m_variableProvider);
    }

    public ExecEvent Event { get; }
    public ContextIdentity ContextId { get; } = ContextIdentity.Empty;
    public ExecThreadId ThreadId { get; } = ExecThreadId.Empty;
    public ExecFrameId FrameId { get; } = ExecFrameId.Empty;
    public CodeReference Reference { get; } = CodeReference.Empty;
    /// <summary>
    /// Stays ExecException.Empty unless the frame was made by an OnException factory.
    /// </summary>
    public ExecException Exception { get; } = ExecException.Empty;

    /// <summary>
    /// Maps each expression to its result; a later result with the same expression replaces the
    /// earlier one, so duplicate variables leave only the last.
    /// </summary>
    protected readonly IDictionary<DebugExpression, IDebugExpressionResult> m_results = new Dictionary<DebugExpression, IDebugExpressionResult>();

    private ExecFrame()
    {
    }

    private ExecFrame(ContextIdentity context, ExecEvent execEvent, ExecThreadId threadId, ExecFrameId frameId, CodeReference reference)
    {
      ContextId = context;
      Event = execEvent;
      ThreadId = threadId;
      FrameId = frameId;
      Reference = reference;
    }

    /// <summary>
    /// Eager path: every variable becomes a DebugExpressionExecVariableResult at construction,
    /// keyed by that result's own Expression.
    /// </summary>
    private ExecFrame(ContextIdentity context, ExecEvent execEvent, ExecThreadId threadId, ExecFrameId frameId, CodeReference reference, IEnumerable<ExecVariable> variables) : this(context, execEvent, threadId, frameId, reference)
    {
      foreach (ExecVariable v in variables)
      {
        DebugExpressionExecVariableResult result = new DebugExpressionExecVariableResult(v);
        m_results[result.Expression] = result;
      }
    }

    private ExecFrame(ContextIdentity context, ExecEvent execEvent, ExecThreadId threadId, ExecFrameId frameId, CodeReference reference, VariableProvider variableProvider) : this(context, execEvent, threadId, frameId, reference)
    {
      m_variableProvider = variableProvider;
    }

    private ExecFrame(ContextIdentity context, ExecThreadId threadId, ExecFrameId frameId, CodeReference reference, ExecException exception) : this(context, ExecEvent.Exception, threadId, frameId, reference)
    {
      Exception = exception;
    }

    /// <summary>
    /// Runs the provider first if needed, then returns every stored result in dictionary order,
    /// which need not match the order the variables came in.
    /// </summary>
    public IEnumerable<IDebugExpressionResult> Evaluate()
    {
      EnsureExecVariableExpressions();
      return m_results.Values.AsEnumerable();
    }

    public virtual bool Evaluate(DebugExpression expression, out IDebugExpressionResult result)
    {
      EnsureExecVariableExpressions();
      return TryGetResult(expression, out result);
    }

    /// <summary>
    /// Succeeds only when the expression is stored and the stored object's runtime type is TResult
    /// or derives from it; on failure result stays at default, e.g. null for an interface type.
    /// </summary>
    public bool TryGetResult<TResult>(DebugExpression expression, out TResult result) where TResult : IDebugExpressionResult
    {
      result = default(TResult);
      if (m_results.TryGetValue(expression, out IDebugExpressionResult _result) && typeof(TResult).IsAssignableFrom(_result.GetType()))
      {
        result = (TResult)_result;
        return true;
      }
      return false;
    }

    /// <summary>
    /// True only when this frame has a result for the expression, the previous frame has a
    /// DebugExpressionExecVariableResult for the same expression, and the two are unequal; a
    /// variable missing from either frame counts as unmodified.
    /// </summary>
    public bool HasModifiedResult(DebugExpression expression, ExecFrame prevFrame)
    {
      return TryGetResult(expression, out IDebugExpressionResult result) && prevFrame.TryGetResult(result.Expression, out DebugExpressionExecVariableResult _result) && !result.Equals(_result);
    }

    /// <summary>
    /// The given result is not looked up in this frame; only prevFrame is searched, and a result of
    /// the same TResult type is required there.
    /// </summary>
    public bool HasModifiedResult<TResult>(TResult result, ExecFrame prevFrame) where TResult : IDebugExpressionResult
    {
      return prevFrame.TryGetResult(result.Expression, out TResult _result) && !result.Equals(_result);
    }

    /// <summary>
    /// Fills m_results from the provider the first time results are needed. The test is whether the
    /// dictionary is empty, so a provider that returns null or nothing is called again on the next
    /// evaluation. A provider that returned variables is not called again.
    /// </summary>
    private void EnsureExecVariableExpressions()
    {
      if (m_variableProvider is null)
        return;

      if (!m_results.Keys.Any())
      {
        var vars = m_variableProvider();
        foreach (var v in vars ?? Enumerable.Empty<ExecVariable>())
        {
          DebugExpressionExecVariableResult result = new DebugExpressionExecVariableResult(v);
          m_results[result.Expression] = result;
        }
      }
    }

    public static bool operator !=(ExecFrame left, ExecFrame right)
    {
      return !(left == right);
    }

    /// <summary>
    /// Null-aware equality: two nulls are equal, a null and a frame are not, and otherwise Equals
    /// decides.
    /// </summary>
    public static bool operator ==(ExecFrame left, ExecFrame right)
    {
      if ((object)left is null)
      {
        return (object)right is null;
      }
      return left.Equals(right);
    }

    /// <summary>
    /// GetHashCode is the event's hash, so the first test in effect requires the same event. The
    /// exception is compared by reference, so two frames that each wrap the same .NET exception in
    /// a separate ExecException are unequal. Stored results play no part.
    /// </summary>
    public bool Equals(ExecFrame other)
    {
      if ((object)other is null)
        return false;

      return GetHashCode() == other.GetHashCode() &&
             ContextId == other.ContextId &&
             ThreadId == other.ThreadId &&
             FrameId == other.FrameId &&
             Reference == other.Reference &&
             (object)Exception == (object)other.Exception;
    }

    public override bool Equals(object obj) => Equals(obj as ExecFrame);

    public override int GetHashCode() => Event.GetHashCode();
  }
}

/*
 * Keeps one last-in-first-out stack of text transformers for each editor service: diagnose,
 * format, hover, completion and signature completion. Before a service sees the code, the matching
 * Transform overload runs the text, and the caret position for position-aware services, through
 * every transformer in the order they were pushed. Each accepting transformer's output feeds the
 * next one. Stacks are created lazily by either Push or Transform. The generic Pop chooses a stack
 * by testing which service interface its type argument implements.
 */
using System;
using System.Collections.Generic;
using System.Linq;

#nullable enable

namespace Rhino.Runtime.Code.Languages;

public sealed class SupportTransformerStack
{
  #region Fields

  /// <summary>
  /// Each stack stays null until first requested. All access goes through the Get…SupportStack
  /// helpers, which create the stack on demand.
  /// </summary>
  private Stack<ISupportDiagnoseTransformer>? _diagnose;
  private Stack<ISupportFormatTransformer>? _format;
  private Stack<ISupportHoverTransformer>? _hover;
  private Stack<ISupportCompleteTransformer>? _complete;
  private Stack<ISupportCompleteSignatureTransformer>? _completeSignature;

  #endregion


  #region Diagnose

  /// <summary>
  /// Returns true with the combined text only when at least one diagnose transformer accepted.
  /// Otherwise it returns false and leaves xformedText null.
  /// </summary>
  public bool Transform(ICode code, string text, DiagnoseOptions options, out string? xformedText)
  {
    return TransformText<ISupportDiagnoseTransformer, DiagnoseOptions>(GetDiagnoseSupportStack(), code, text, options, out xformedText);
  }

  #endregion


  #region Format

  public bool Transform(ICode code, string text, FormatOptions options, out string? xformedText)
  {
    return TransformText<ISupportFormatTransformer, FormatOptions>(GetFormatSupportStack(), code, text, options, out xformedText);
  }

  #endregion


  #region Hover

  /// <summary>
  /// The position travels through the pipeline together with the text, so each transformer can move
  /// the caret to match its own edit. When this returns false, the outputs stay null and 0.
  /// </summary>
  public bool Transform
  (
    ICode code,
    string text,
    int position,
    HoverOptions options,
    out string? xformedText,
    out int xformedPosition
  )
  {
    return TransformTextWithPosition<ISupportHoverTransformer, HoverOptions>(GetHoverSupportStack(), code, text, position, options, out xformedText, out xformedPosition);
  }

  #endregion


  #region Complete

  public bool Transform
  (
    ICode code,
    string text,
    int position,
    CompleteOptions options,
    out string? xformedText,
    out int xformedPosition
  )
  {
    return TransformTextWithPosition<ISupportCompleteTransformer, CompleteOptions>(GetCompleteSupportStack(), code, text, position, options, out xformedText, out xformedPosition);
  }

  #endregion


  #region CompleteSignature

  public bool Transform
  (
    ICode code,
    string text,
    int position,
    CompleteSignatureOptions options,
    out string? xformedText,
    out int xformedPosition
  )
  {
    return TransformTextWithPosition<ISupportCompleteSignatureTransformer, CompleteSignatureOptions>(GetCompleteSignatureSupportStack(), code, text, position, options, out xformedText, out xformedPosition);
  }

  #endregion


  #region Methods

  /// <summary>
  /// Transformers run oldest first, so one pushed later sees the output of those pushed before it.
  /// The other Push overloads follow the same rule for their own stacks.
  /// </summary>
  public void Push(ISupportDiagnoseTransformer transformer)
  {
    if (transformer is null)
    {
      throw new ArgumentNullException(nameof(transformer));
    }

    var stack = GetDiagnoseSupportStack();
    stack.Push(transformer);
  }

  public void Push(ISupportFormatTransformer transformer)
  {
    if (transformer is null)
    {
      throw new ArgumentNullException(nameof(transformer));
    }

    var stack = GetFormatSupportStack();
    stack.Push(transformer);
  }

  public void Push(ISupportHoverTransformer transformer)
  {
    if (transformer is null)
    {
      throw new ArgumentNullException(nameof(transformer));
    }

    var stack = GetHoverSupportStack();
    stack.Push(transformer);
  }

  public void Push(ISupportCompleteTransformer transformer)
  {
    if (transformer is null)
    {
      throw new ArgumentNullException(nameof(transformer));
    }

    var stack = GetCompleteSupportStack();
    stack.Push(transformer);
  }

  public void Push(ISupportCompleteSignatureTransformer transformer)
  {
    if (transformer is null)
    {
      throw new ArgumentNullException(nameof(transformer));
    }

    var stack = GetCompleteSignatureSupportStack();
    stack.Push(transformer);
  }

  /// <summary>
  /// Removes and returns the most recently pushed transformer from the stack that matches
  /// TTransformer. Stack.Pop throws InvalidOperationException when that stack is empty, and a type
  /// that matches no stack also ends in InvalidOperationException.
  /// </summary>
  public TTransformer Pop<TTransformer>()
    where TTransformer : ISupportTextTransformer
  {
    if (TryGetSupportStack<TTransformer>(out var stack))
    {
      return stack!.Pop();
    }

    throw new InvalidOperationException();
  }

  public TTransformer Clear<TTransformer>()
    where TTransformer : ISupportTextTransformer
  {
    if (TryGetSupportStack<TTransformer>(out var stack))
    {
      stack!.Clear();
      return default!;
    }

    throw new InvalidOperationException();
  }

  /// <summary>
  /// Empties every stack that has been created. Stacks that were never created are still null and
  /// are skipped.
  /// </summary>
  public void Clear()
  {
    _diagnose?.Clear();
    _format?.Clear();
    _hover?.Clear();
    _complete?.Clear();
    _completeSignature?.Clear();
  }

  #endregion


  #region Support Helpers

  /// <summary>
  /// Stack&lt;T&gt; enumerates newest first, so Reverse makes the transformers run in push order. A
  /// transformer that returns false is passed over, and the text goes on unchanged. Example: A is
  /// pushed first and adds a header, then B is pushed and trims whitespace. A turns t into t', B
  /// turns t' into trim(t'), and the method returns true with trim(t').
  /// </summary>
  private static bool TransformText<TTransformer, TOptions>
  (
    Stack<TTransformer> stack,
    ICode code,
    string text,
    TOptions options,
    out string? xformedText
  )
    where TTransformer : ISupportTextTransformer<TOptions>
  {
    // A constant true: one accepting transformer is enough to make the whole run report a change.
    const bool updateText = true;

    xformedText = null;
    var result = false;
    var lastText = text;
    foreach (var transformer in stack.Reverse())
    {
      if (transformer.Transform(code, lastText, options, out var nextText))
      {
        lastText = nextText;
        result |= updateText;
      }
    }

    if (result)
    {
      xformedText = lastText;
      return true;
    }

    return false;
  }

  /// <summary>
  /// Works like TransformText, but each accepting transformer also returns a new position, which
  /// becomes the input position for the next one. Example: the caret is at 10, A inserts 4
  /// characters before it and reports 14, and B declines. The result is true, with A's text and
  /// position 14.
  /// </summary>
  private static bool TransformTextWithPosition<TTransformer, TOptions>
  (
    Stack<TTransformer> stack,
    ICode code,
    string text,
    int position,
    TOptions options,
    out string? xformedText,
    out int xformedPosition
  )
    where TTransformer : ISupportTextWithPositionTransformer<TOptions>
  {
    const bool updateText = true;

    xformedText = null;
    xformedPosition = 0;

    var result = false;
    var lastText = text;
    var lastPosition = position;
    foreach (var transformer in stack.Reverse())
    {
      if (transformer.Transform(code, lastText, lastPosition, options, out var nextText, out var nextPosition))
      {
        lastText = nextText;
        lastPosition = nextPosition;
        result |= updateText;
      }
    }

    if (result)
    {
      xformedText = lastText;
      xformedPosition = lastPosition;
      return true;
    }

    return false;
  }

  /// <summary>
  /// A type that implements several service interfaces matches the first check in this order:
  /// diagnose, format, hover, complete, completeSignature. The stack is cast through object to
  /// Stack&lt;TTransformer&gt;. That cast succeeds only when TTransformer is the service interface
  /// itself, so callers must pass the interface as the type argument.
  /// </summary>
  private bool TryGetSupportStack<TTransformer>(out Stack<TTransformer>? stack)
    where TTransformer : ISupportTextTransformer
  {
    stack = null;

    var type = typeof(TTransformer);
    if (typeof(ISupportDiagnoseTransformer).IsAssignableFrom(type))
    {
      stack = (Stack<TTransformer>)(object)GetDiagnoseSupportStack();
      return true;
    }

    if (typeof(ISupportFormatTransformer).IsAssignableFrom(type))
    {
      stack = (Stack<TTransformer>)(object)GetFormatSupportStack();
      return true;
    }

    if (typeof(ISupportHoverTransformer).IsAssignableFrom(type))
    {
      stack = (Stack<TTransformer>)(object)GetHoverSupportStack();
      return true;
    }

    if (typeof(ISupportCompleteTransformer).IsAssignableFrom(type))
    {
      stack = (Stack<TTransformer>)(object)GetCompleteSupportStack();
      return true;
    }

    if (typeof(ISupportCompleteSignatureTransformer).IsAssignableFrom(type))
    {
      stack = (Stack<TTransformer>)(object)GetCompleteSignatureSupportStack();
      return true;
    }

    return false;
  }

  /// <summary>
  /// Because creation is lazy, running Transform for a service with no transformers still allocates
  /// an empty stack, and that run returns false.
  /// </summary>
  private Stack<ISupportDiagnoseTransformer> GetDiagnoseSupportStack()
  {
    _diagnose ??= new Stack<ISupportDiagnoseTransformer>();

    return _diagnose;
  }

  private Stack<ISupportFormatTransformer> GetFormatSupportStack()
  {
    _format ??= new Stack<ISupportFormatTransformer>();

    return _format;
  }

  private Stack<ISupportHoverTransformer> GetHoverSupportStack()
  {
    _hover ??= new Stack<ISupportHoverTransformer>();

    return _hover;
  }

  private Stack<ISupportCompleteTransformer> GetCompleteSupportStack()
  {
    _complete ??= new Stack<ISupportCompleteTransformer>();

    return _complete;
  }

  private Stack<ISupportCompleteSignatureTransformer> GetCompleteSignatureSupportStack()
  {
    _completeSignature ??= new Stack<ISupportCompleteSignatureTransformer>();

    return _completeSignature;
  }

  #endregion
}

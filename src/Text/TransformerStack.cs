using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Runtime.Code.Text
{
  public enum SourceGroup { Build, Trace }

  public sealed class TransformerStack
  {
    // Local buildContext for primarily transforming text.
    private static readonly BuildContext s_transformCtx = new BuildContext();

    private Stack<ICodeTextTransformer> _text = new Stack<ICodeTextTransformer>();
    private Stack<ICodeSourceTransformer> _trace = new Stack<ICodeSourceTransformer>();
    private Stack<ICodeSourceTransformer> _build = new Stack<ICodeSourceTransformer>();

    /// <summary>
    /// Gets the support stack for managing support for languages.
    /// </summary>
    public SupportTransformerStack Support { get; } = new SupportTransformerStack();

    /// <summary>
    /// Transforms text code for the <see cref="BuildKind.Trace"/> build context.
    /// </summary>
    public bool Transform(ICode code, string text, out string xformedText, CodeTransformOptions options)
    {
      var transformed = true;

      xformedText = default;
      var gotTransformed = false;
      var xformedtext = text;
      foreach (var transformer in GetTextSupportStack())
      {
        if (transformer.Transform(s_transformCtx, code, xformedtext, out var xformedsrc, options))
        {
          xformedtext = xformedsrc;
          gotTransformed |= transformed;
        }
      }

      if (gotTransformed)
      {
        xformedText = xformedtext;
        return true;
      }

      return false;
    }

    /// <summary>
    /// Transforms source code for the supplied build context.
    /// </summary>
    public bool Transform(BuildContext context, ICode code, string text, out string xformedSource, CodeTransformOptions options)
    {
      const bool transformed = true;

      xformedSource = default;
      var gotTransformed = false;
      var xformedsrc = text;
      if (context.BuildKind > BuildKind.Build)
      {
        foreach (var transformer in GetTraceSupportStack())
        {
          if (transformer.Transform(context, code, xformedsrc, out var xformedtxt, options))
          {
            xformedsrc = xformedtxt;
            gotTransformed |= transformed;
          }
        }
      }

      foreach (var transformer in GetBuildSupportStack())
      {
        if (transformer.Transform(context, code, xformedsrc, out var xformedtxt, options))
        {
          xformedsrc = xformedtxt;
          gotTransformed |= transformed;
        }
      }

      if (gotTransformed)
      {
        xformedSource = xformedsrc;
        return true;
      }

      return false;
    }

    /// <summary>
    /// Pushes the specified transformer for transforming text code.
    /// </summary>
    /// <param name="transformer">The transformer.</param>
    /// <exception cref="ArgumentNullException"><paramref name="transformer"/></exception>
    public void Push(ICodeTextTransformer transformer)
    {
      if (transformer is null) throw new ArgumentNullException(nameof(transformer));
      GetTextSupportStack().Push(transformer);
    }

    /// <summary>
    /// Pushes the specified transformer for transforming source code.
    /// </summary>
    /// <param name="transformer">The transformer.</param>
    /// <exception cref="ArgumentNullException"><paramref name="transformer"/></exception>
    public void Push(SourceGroup group, ICodeSourceTransformer transformer)
    {
      if (transformer is null) throw new ArgumentNullException(nameof(transformer));

      switch (group)
      {
        case SourceGroup.Trace: GetTraceSupportStack().Push(transformer); break;
        default: GetBuildSupportStack().Push(transformer); break;
      }
    }

    /// <summary>
    /// Pops the specified transformer stack.
    /// </summary>
    public ICodeSourceTransformer Pop(SourceGroup group)
    {
      return group is SourceGroup.Trace ? GetTraceSupportStack().Pop() : GetBuildSupportStack().Pop();
    }

    /// <summary>
    /// Clears the specified source transformer stack.
    /// </summary>
    /// <param name="group">The source stack.</param>
    public void Clear(SourceGroup group)
    {
      switch (group)
      {
        case SourceGroup.Trace: _trace?.Clear(); break;
        default: _build?.Clear(); break;
      }
    }

    /// <summary>
    /// Clears the all the transformer stacks.
    /// </summary>
    public void Clear()
    {
      _build?.Clear();
      _trace?.Clear();
      _text?.Clear();
    }

    /// <summary>
    /// Enumerates the text transformers.
    /// </summary>
    public IEnumerable<ICodeTextTransformer> OfText()
    {
      foreach (var transformer in GetTextSupportStack())
        yield return transformer;
    }

    /// <summary>
    /// Enumerates the source transformers of the supplied build context.
    /// </summary>
    public IEnumerable<ICodeSourceTransformer> OfSource(BuildKind buildKind)
    {
      foreach (var transformer in GetBuildSupportStack())
        yield return transformer;

      if (buildKind > BuildKind.Build)
        foreach (var transformer in GetTraceSupportStack())
          yield return transformer;
    }

    /// <summary>
    /// Converts the specified position to position of same context.
    /// </summary>
    /// <param name="buildKind">The build context the position is from.</param>
    /// <param name="position">The position.</param>
    /// <returns>The converted position.</returns>
    public TextPosition ConvertPosition(BuildKind buildKind, TextPosition position)
    {
      return ConvertPosition(ToSourceGroup(buildKind), position);
    }

    /// <summary>
    /// Converts the specified position to position of same context.
    /// </summary>
    /// <param name="group">The build group.</param>
    /// <param name="position">The position.</param>
    /// <returns>The converted position.</returns>
    public TextPosition ConvertPosition(SourceGroup group, TextPosition position)
    {
      var positionsTable = new Dictionary<TextPosition, TextPosition> { [position] = position };
      ConvertPositions(group, ref positionsTable);
      if (positionsTable.TryGetValue(position, out var newposition))
        return newposition;
      return position;
    }

    /// <summary>
    /// Converts the specified diagnostic to position of same context.
    /// </summary>
    /// <param name="buildKind">The build context the position is from.</param>
    /// <param name="diagnostic">The diagnostic.</param>
    /// <returns>The converted diagnostic.</returns>
    public Diagnostic ConvertPosition(BuildKind buildKind, Diagnostic diagnostic)
    {
      return ConvertPosition(ToSourceGroup(buildKind), diagnostic);
    }

    /// <summary>
    /// Converts the specified diagnostic to position of same context.
    /// </summary>
    /// <param name="group">The build group.</param>
    /// <param name="diagnostic">The diagnostic.</param>
    /// <returns>The converted diagnostic.</returns>
    public Diagnostic ConvertPosition(SourceGroup group, Diagnostic diagnostic)
    {
      if (!diagnostic.HasReference) return diagnostic;
      var position = ConvertPosition(group, diagnostic.Reference.Position);
      return new Diagnostic(diagnostic.Id, diagnostic.Severity, diagnostic.Message, new CodeReference(diagnostic.Reference.Uri, position));
    }

    /// <summary>
    /// Converts the specified collection of positions to position of same context.
    /// </summary>
    /// <param name="buildKind">The build context the positions are from.</param>
    /// <param name="positions">The positions.</param>
    /// <returns>The converted positions.</returns>
    public IEnumerable<TextPosition> ConvertPositions(BuildKind buildKind, IEnumerable<TextPosition> positions)
    {
      return ConvertPositions(ToSourceGroup(buildKind), positions);
    }

    /// <summary>
    /// Converts the specified collection of positions to position of same context.
    /// </summary>
    /// <param name="group">The build group.</param>
    /// <param name="positions">The positions.</param>
    /// <returns>The converted positions.</returns>
    public IEnumerable<TextPosition> ConvertPositions(SourceGroup group, IEnumerable<TextPosition> positions)
    {
      var positionsTable = positions.Distinct().ToDictionary(p => p, p => p);
      ConvertPositions(group, ref positionsTable);
      foreach (var position in positions)
      {
        if (positionsTable.TryGetValue(position, out var newposition))
          yield return newposition;
        else yield return position;
      }
    }

    /// <summary>
    /// Converts the specified collection of diagnostics to position of same context.
    /// </summary>
    /// <param name="buildKind">The build context the positions are from.</param>
    /// <param name="diagnostics">The collection of diagnostics with positions.</param>
    /// <returns>The converted diagnostics.</returns>
    public IEnumerable<Diagnostic> ConvertPositions(BuildKind buildKind, IEnumerable<Diagnostic> diagnostics)
    {
      return ConvertPositions(ToSourceGroup(buildKind), diagnostics);
    }

    /// <summary>
    /// Converts the specified collection of diagnostics to position of same context.
    /// </summary>
    /// <param name="group">The build group.</param>
    /// <param name="diagnostics">The collection of diagnostics with positions.</param>
    /// <returns>The converted diagnostics.</returns>
    public IEnumerable<Diagnostic> ConvertPositions(SourceGroup group, IEnumerable<Diagnostic> diagnostics)
    {
      var positionsTable = diagnostics
          .Where(d => d.HasReference)
          .Select(d => d.Reference.Position)
          .Distinct()
          .ToDictionary(p => p, p => p);

      ConvertPositions(group, ref positionsTable);

      foreach (var diagnostic in diagnostics)
      {
        if (diagnostic.HasReference && positionsTable.TryGetValue(diagnostic.Reference.Position, out var position))
          if (TextPosition.None == position) continue;
          else yield return new Diagnostic(diagnostic.Id, diagnostic.Severity, diagnostic.Message, new CodeReference(diagnostic.Reference.Uri, position));
        else yield return diagnostic;
      }
    }

    private SourceGroup ToSourceGroup(BuildKind buildKind)
    {
      switch (buildKind)
      {
        case BuildKind.Trace:
        case BuildKind.Script: return SourceGroup.Trace;
      }
      return SourceGroup.Build;
    }

    private void ConvertPositions(SourceGroup group, ref Dictionary<TextPosition, TextPosition> positionsTable)
    {
      var primaries = positionsTable.Keys.ToArray();
      foreach (var transformer in GetBuildSupportStack().Reverse())
      {
        ConvertPositions(transformer, ref primaries, ref positionsTable);
      }
      if (SourceGroup.Trace == group)
      {
        foreach (var transformer in GetTraceSupportStack().Reverse())
        {
          ConvertPositions(transformer, ref primaries, ref positionsTable);
        }
      }
    }

    private void ConvertPositions(ICodeSourceTransformer transformer, ref TextPosition[] primaries, ref Dictionary<TextPosition, TextPosition> positionsTable)
    {
      var secondaries = positionsTable.Values.ToArray();
      if (transformer.PositionConverter is ITextPositionConverter converter)
      {
        var converted = converter.Convert(secondaries);
        foreach (var primary in primaries)
        {
          var current = positionsTable[primary];
          if (converted.TryGetValue(current, out var position))
            positionsTable[primary] = position;
        }
      }
    }

    private Stack<ICodeTextTransformer> GetTextSupportStack()
    {
      return _text ?? (_text = new Stack<ICodeTextTransformer>());
    }

    private Stack<ICodeSourceTransformer> GetTraceSupportStack()
    {
      return _trace ?? (_trace = new Stack<ICodeSourceTransformer>());
    }

    private Stack<ICodeSourceTransformer> GetBuildSupportStack()
    {
      return _build ?? (_build = new Stack<ICodeSourceTransformer>());
    }
  }
}

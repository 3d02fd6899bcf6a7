/*
 * Defines transformers that rewrite source and can map text positions in the rewritten source
 * through a position converter. CodeSourceTransformer forwards each Convert overload to its
 * PositionConverter; when none is set, it returns the input unchanged, so positions map to
 * themselves. TextPositionConverter leaves single and batch position conversion to subclasses and
 * builds diagnostic conversion on top of them. For a batch of diagnostics it gathers the distinct
 * referenced positions into a table, converts them in one call, and then rebuilds each diagnostic
 * from that table.
 */
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;

using System.Collections.Generic;
using System.Linq;

namespace Rhino.Runtime.Code.Text
{
  public interface ICodeSourceTransformer : ICodeTransformer
  {
    ITextPositionConverter PositionConverter { get; }
  }

  public interface ITextPositionConverter
  {
    IDictionary<TextPosition, TextPosition> Convert(IEnumerable<TextPosition> positions);
    TextPosition Convert(TextPosition position);
    IEnumerable<Diagnostic> Convert(IEnumerable<Diagnostic> diagnostics);
    Diagnostic Convert(Diagnostic diagnostic);
  }

  public abstract class CodeSourceTransformer : CodeTransformer, ICodeSourceTransformer, ITextPositionConverter
  {
    public TextPositionConverter PositionConverter { get; protected set; }

    ITextPositionConverter ICodeSourceTransformer.PositionConverter => PositionConverter;

    public IDictionary<TextPosition, TextPosition> Convert(IEnumerable<TextPosition> positions)
    {
      // With no converter, each position maps to itself; callers must pass distinct positions,
      // since ToDictionary throws on a repeated key.
      return PositionConverter?.Convert(positions)
          ?? positions.ToDictionary(p => p, p => p);
    }

    public TextPosition Convert(TextPosition position)
    {
      return PositionConverter?.Convert(position)
          ?? position;
    }

    public IEnumerable<Diagnostic> Convert(IEnumerable<Diagnostic> diagnostics)
    {
      return PositionConverter?.Convert(diagnostics)
          ?? diagnostics;
    }

    public Diagnostic Convert(Diagnostic diagnostic)
    {
      return PositionConverter?.Convert(diagnostic)
          ?? diagnostic;
    }
  }

  public abstract class TextPositionConverter : ITextPositionConverter
  {
    public abstract IDictionary<TextPosition, TextPosition> Convert(IEnumerable<TextPosition> positions);

    public abstract TextPosition Convert(TextPosition position);

    public virtual IEnumerable<Diagnostic> Convert(IEnumerable<Diagnostic> diagnostics)
    {
      // Distinct is needed before ToDictionary, which throws on a repeated key; for example, two
      // diagnostics at the same position share one table entry.
      var positionsTable = diagnostics
          .Where(d => d.HasReference)
          .Select(d => d.Reference.Position)
          .Distinct()
          .ToDictionary(p => p, p => p);

      ConvertPositions(ref positionsTable);

      foreach (var diagnostic in diagnostics)
      {
        // Diagnostics whose converted position is TextPosition.None are dropped, while those
        // without a reference or missing from the table pass through unchanged.
        if (diagnostic.HasReference && positionsTable.TryGetValue(diagnostic.Reference.Position, out var position))
          if (TextPosition.None == position) continue;
          else yield return new Diagnostic(diagnostic.Id, diagnostic.Severity, diagnostic.Message, new CodeReference(diagnostic.Reference.Uri, position));
        else yield return diagnostic;
      }
    }

    public virtual Diagnostic Convert(Diagnostic diagnostic)
    {
      if (!diagnostic.HasReference) return diagnostic;

      // Single conversion goes through the abstract per-position Convert rather than the table, so
      // a None result is kept here instead of being dropped.
      var position = Convert(diagnostic.Reference.Position);
      var reference = new CodeReference(diagnostic.Reference.Uri, position);
      return new Diagnostic(diagnostic.Id, diagnostic.Severity, diagnostic.Message, reference);
    }

    private void ConvertPositions(ref Dictionary<TextPosition, TextPosition> positionsTable)
    {
      var primaries = positionsTable.Keys.ToArray();
      // Each table value starts equal to its key; the batch result maps old values to new ones,
      // and a key whose value is absent from that result keeps its old value.
      var secondaries = Convert(positionsTable.Values);
      foreach (var primary in primaries)
      {
        var current = positionsTable[primary];
        if (secondaries.TryGetValue(current, out var position))
          positionsTable[primary] = position;
      }
    }
  }
}

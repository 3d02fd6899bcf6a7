/*
 * Exercises a code object's text container (whole-text set, patches, insert, remove, search and
 * replace), transformer stacks that rewrite source and map positions and diagnostics back, and
 * severity filtering of a diagnostic set. The two sealed classes are test fixtures: one prepends
 * two header lines and installs a line converter, the other wraps text in a named call. Each test
 * gets a fresh code object from NewCode after the constructor starts the host, and the "host"
 * collection keeps these tests from running alongside other tests in that collection.
 */
using System.Text.RegularExpressions;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Text;
using Xunit;

namespace Rhino.Runtime.Code.Tests.Hosting;

// The language's part: a source transformer that puts two header lines above the code.
sealed class HeaderTransformer : CodeSourceTransformer
{
  public override bool Transform(BuildContext context, ICode code, string text, out string xformedText, CodeTransformOptions options)
  {
    var converter = new TextLineConverter();
    converter.Move(1, 2);
    converter.End((uint)text.CountLines());
    PositionConverter = converter;
    xformedText = "// header\n// header\n" + text;
    return true;
  }
}

// The language's part: an editor transformer that wraps the text and moves the caret.
sealed class WrapTransformer : ISupportHoverTransformer, ISupportDiagnoseTransformer
{
  readonly string _name;
  public WrapTransformer(string name) => _name = name;

  public bool Transform(ICode code, string text, int position, HoverOptions options, out string xformedText, out int xformedPosition)
  {
    xformedText = _name + "(" + text + ")";
    // Skips the name and its "(" so the caret stays on the same character: "a" moves caret 1 to 3,
    // then "bb" moves 3 to 6.
    xformedPosition = position + _name.Length + 1;
    return true;
  }

  public bool Transform(ICode code, string text, DiagnoseOptions options, out string xformedText)
  {
    xformedText = _name + "(" + text + ")";
    return true;
  }
}

[Collection("host")]
public class TextTests
{
  public TextTests() => Host.Start();

  static Code NewCode(string text)
  {
    // The header line picks the builtin text language, and Set then replaces the whole text.
    var code = RhinoCode.CreateCode("#! rhinocode.builtin.text\n");
    code.Text.Set(text);
    return code;
  }

  [Fact]
  public void TextContainerSetsPatchesInsertsAndRemoves()
  {
    var code = NewCode("");
    var text = code.Text;
    var changes = 0;
    code.TextChanged += c => changes++;

    Assert.True(text.Set("first line\nsecond line").Success);
    // Setting identical text returns NoChange and raises no TextChanged, so the count stays at 1.
    Assert.Equal(TextChange.NoChange, text.Set("first line\nsecond line"));
    Assert.Equal(1, changes);

    Assert.True(text.Set(new TextPatch(new TextPosition(2, 1), new TextPosition(2, 7), "2nd")).Success);
    Assert.Equal("first line\n2nd line", (string)text);

    Assert.True(text.Insert(" big", new TextPosition(1, 6), out var after).Success);
    Assert.Equal("first big line\n2nd line", (string)text);
    // The returned position is past the inserted text: column 6 plus the 4 characters of " big".
    Assert.Equal(new TextPosition(1, 10), after);

    Assert.True(text.Remove(" big", new TextPosition(1, 6)).Success);
    Assert.Equal("first line\n2nd line", (string)text);

    Assert.True(text.Remove(" line", new TextPosition(2, 4)).Success);
    Assert.Equal("first line\n2nd", (string)text);

    // A null replacement deletes the range, here the single "d".
    Assert.True(text.Set(new TextPatch(new TextPosition(2, 3), new TextPosition(2, 4), null)).Success);
    Assert.Equal("first line\n2n", (string)text);

    // Both patches use positions in the text as it was before this call, and the whole batch
    // raises one change.
    Assert.True(text.Set(new[]
    {
      new TextPatch(new TextPosition(1, 1), new TextPosition(1, 6), "last"),
      new TextPatch(new TextPosition(2, 1), "the "),
    }).Success);
    Assert.Equal("last line\nthe 2n", (string)text);
    // One event per successful edit: the first Set, two patches, one insert, two removes and the
    // batch.
    Assert.Equal(7, changes);
  }

  [Fact]
  public void PatchOutsideTextOrOnReadOnlyTextChangesNothing()
  {
    var text = NewCode("ab\ncd").Text;

    Assert.Equal(TextChange.NoChange, text.Set(new TextPatch(new TextPosition(10, 1), "x")));
    Assert.Equal(TextChange.NoChange, text.Set(new TextPatch(new TextPosition(1, 40), "x")));
    Assert.Equal("ab\ncd", (string)text);

    text.IsReadOnly = true;
    // On read-only text, edits throw instead of returning NoChange.
    Assert.Throws<ReadOnlyTextException>(() => text.Set("other"));
    Assert.Throws<ReadOnlyTextException>(() => text.Set(new TextPatch(new TextPosition(1, 1), "x")));
    Assert.Equal("ab\ncd", (string)text);
  }

  [Fact]
  public void TextContainerSearchesAndReplaces()
  {
    var text = NewCode("Apple pie\napple tart\nAPPLE").Text;

    // Search ignores case by default, so all three spellings match.
    Assert.Equal(
      new[] { new TextPosition(1, 1), new TextPosition(2, 1), new TextPosition(3, 1) },
      text.Search(new TextSearchCriteria("apple")).Select(m => m.Position));
    var exact = Assert.Single(text.Search(new TextSearchCriteria("apple", isCaseSensitive: true)));
    Assert.Equal(new TextPosition(2, 1), exact.Position);
    Assert.Equal(new[] { "pie", "tart" }, text.Search(new TextSearchCriteria(new Regex(@"\b(pie|tart)\b"))).Select(m => m.Text));

    var toPear = new TextSearchReplaceCriteria("apple", "pear");
    Assert.True(text.ReplaceFirst(toPear, out var first));
    Assert.Equal(new TextPosition(1, 1), first.Position);
    Assert.Equal("pear pie\napple tart\nAPPLE", (string)text);

    Assert.True(text.ReplaceFirst(new TextPosition(3, 1), toPear));
    Assert.Equal("pear pie\napple tart\npear", (string)text);

    Assert.True(text.ReplaceAny(new TextSearchReplaceCriteria("pear", "fig"), out var all));
    Assert.Equal(2, all.Count());
    Assert.Equal("fig pie\napple tart\nfig", (string)text);

    // Replacing "fig" with itself reports no change.
    Assert.False(text.ReplaceAny(new TextSearchReplaceCriteria("fig", "fig")));
    Assert.False(text.ReplaceFirst(new TextSearchReplaceCriteria("plum", "fig")));
  }

  [Fact]
  public void TransformerStacksMapPositionsAndDiagnosticsBack()
  {
    var code = NewCode("line one\nline two\nline three");
    var stack = new TransformerStack();
    stack.Push(SourceGroup.Build, new HeaderTransformer());

    Assert.True(stack.Transform(new BuildContext(), code, code.Text, out var source, CodeTransformOptions.Empty));
    Assert.Equal("// header\n// header\nline one\nline two\nline three", source);

    Assert.Equal(new TextPosition(2, 3), stack.ConvertPosition(SourceGroup.Build, new TextPosition(4, 3)));
    Assert.Equal(TextPosition.None, stack.ConvertPosition(SourceGroup.Build, new TextPosition(1, 1)));

    var uri = new Uri("file:///code.txt");
    var diagnostics = stack.ConvertPositions(BuildKind.Run, new[]
    {
      new Diagnostic("T1", DiagnosticSeverity.Error, "in the header", new CodeReference(uri, new TextPosition(2, 1))),
      new Diagnostic("T2", DiagnosticSeverity.Warning, "in the code", new CodeReference(uri, new TextPosition(5, 6))),
      new Diagnostic("T3", DiagnosticSeverity.Info, "nowhere"),
    }).ToArray();
    Assert.Equal(new[] { "T2", "T3" }, diagnostics.Select(d => d.Id));
    Assert.Equal(new TextPosition(3, 6), diagnostics[0].Reference.Position);

    // a trace transformer runs (and is undone) only for traced builds
    stack.Push(SourceGroup.Trace, new HeaderTransformer());
    // A trace build applies the build group and then the trace group, giving four header lines.
    Assert.True(stack.Transform(new BuildContext(BuildKind.Trace), code, code.Text, out var traced, CodeTransformOptions.Empty));
    Assert.Equal("// header\n// header\n" + source, traced);
    // Trace maps back through both groups (6 to 4 to 2), while Run undoes only the build group (6
    // to 4).
    Assert.Equal(new TextPosition(2, 3), stack.ConvertPosition(BuildKind.Trace, new TextPosition(6, 3)));
    Assert.Equal(new TextPosition(4, 3), stack.ConvertPosition(BuildKind.Run, new TextPosition(6, 3)));

    var support = new SupportTransformerStack();
    // The cast picks the hover list. Transformers apply in push order, so "bb" wraps the output of
    // "a".
    support.Push((ISupportHoverTransformer)new WrapTransformer("a"));
    support.Push((ISupportHoverTransformer)new WrapTransformer("bb"));
    Assert.True(support.Transform(code, "x", 1, new HoverOptions(), out var hover, out var caret));
    Assert.Equal("bb(a(x))", hover);
    Assert.Equal(6, caret);
    // No diagnose transformer was pushed, so the call fails and gives null.
    Assert.False(support.Transform(code, "x", new DiagnoseOptions(), out var none));
    Assert.Null(none);
    support.Clear<ISupportHoverTransformer>();
    Assert.False(support.Transform(code, "x", 1, new HoverOptions(), out _, out _));
  }

  [Fact]
  public void DiagnosticSetFiltersBySeverity()
  {
    var set = NewCode("").Diagnostics;
    var all = new[]
    {
      new Diagnostic(DiagnosticSeverity.Error, "error"),
      new Diagnostic(DiagnosticSeverity.Warning, "warning"),
      new Diagnostic(DiagnosticSeverity.Info, "info"),
      new Diagnostic(DiagnosticSeverity.Hint, "hint"),
    };

    set.Set(all);
    Assert.Equal(4, set.Count());

    // Turning off warnings and hints hides them from enumeration, though Any still finds the
    // stored warning.
    set.SeverityFilter.Warnings = false;
    set.SeverityFilter.Hints = false;
    Assert.Equal(new[] { "error", "info" }, set.Select(d => d.Message).OrderBy(m => m));
    Assert.True(set.Any(DiagnosticSeverity.Warning));

    // Setting the same list again while the filter is on leaves no warning for Any to find.
    set.Set(all);
    Assert.False(set.Any(DiagnosticSeverity.Warning));
    Assert.True(set.Any(DiagnosticSeverity.Error));

    set.Clear();
    Assert.False(set.Any());
  }
}

/*
 * Supplies what the editing tests need: a sample assembly compiled with Roslyn from inline source,
 * a text language registered in two capability variants, and an editor context whose UI calls do
 * nothing. EditSample builds the assembly lazily, once with an XML doc file beside it and once
 * without. EditSupport's GetLibrary loads the documented build, and its diagnose, format, hover
 * and completion answers come straight from the text or position passed in, so tests can predict
 * them. EditWidgetContext exposes the protected hover, completion and signature requests as public
 * methods.
 */
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Text;

using Diagnostic = Rhino.Runtime.Code.Diagnostics.Diagnostic;
using DiagnosticSeverity = Rhino.Runtime.Code.Diagnostics.DiagnosticSeverity;
using Font = Rhino.Runtime.Code.Display.Font;

namespace Rhino.Runtime.Code.Tests.Editing;

// What the caller hands in for the editing tests: a small assembly with its XML doc file, a text
// language with an ISupport, and an editor widget's edit context.

// A small assembly compiled once per process, with and without its XML doc file beside it.
static class EditSample
{
  public const string Name = "Tests.Editing.Sample";
  public const string NoDocsName = "Tests.Editing.NoDocs";

  const string Source = """
    namespace Ed.Shapes
    {
      /// <summary>A widget to test.</summary>
      public class Widget
      {
        public Widget() { }
        public Widget(int size) { Size = size; }
        public int Size;
        public string Name { get; set; }
        public int Area => Size * Size;
        public void Draw() { }
        public void Move(int x) { }
        public void Move(int x, int y) { }
        public static Widget Create() => new Widget();
        public event System.EventHandler Changed;
        static int s_count = 1;
        Widget(string name) { Name = name; }
        int Secret { get; set; }
        event System.EventHandler Quiet;
        public bool TryFind(string key, out int value) { value = s_count; return false; }
      }

      /// <summary>A point value.</summary>
      public struct Point { public int X; }

      /// <summary>Anything that draws.</summary>
      public interface IDrawable { void Draw(); }

      /// <summary>Colours.</summary>
      public enum Color { Green = 2, Red = 1 }

      /// <summary>Helpers.</summary>
      public static class Tools { public static void Help() { } }

      /// <summary>Not for use.</summary>
      /// <exclude/>
      public class Hidden { }
    }

    namespace Ed.Extra
    {
      /// <summary>Another one.</summary>
      public class Other { public void Run() { } }
    }

    /// <summary>In no namespace.</summary>
    public class Loose { public void Spin() { } }
    """;

  /// <summary>
  /// Lazy makes each variant compile at most once per process, and only when it is first asked for.
  /// </summary>
  static readonly Lazy<string> s_withDocs = new(() => Build(Name, withDocs: true));
  static readonly Lazy<string> s_withoutDocs = new(() => Build(NoDocsName, withDocs: false));

  public static string WithDocs => s_withDocs.Value;
  public static string WithoutDocs => s_withoutDocs.Value;

  static string Build(string name, bool withDocs)
  {
    // Both variants share one folder, and the distinct names keep their dll and xml files apart.
    var dir = Path.Combine(Host.Directory, "editing-sample");
    Directory.CreateDirectory(dir);
    // Diagnose mode makes the parser process the /// comments, so that Emit can write them into
    // the XML stream.
    var tree = CSharpSyntaxTree.ParseText(Source, new CSharpParseOptions(documentationMode: DocumentationMode.Diagnose));
    var compilation = CSharpCompilation.Create(name, new[] { tree },
      new[] { MetadataReference.CreateFromFile(typeof(object).Assembly.Location) },
      new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));

    var dll = Path.Combine(dir, name + ".dll");
    // When withDocs is false, xml is null. A using over null is allowed, and Emit then writes no
    // documentation file.
    using (var pe = File.Create(dll))
    using (var xml = withDocs ? File.Create(Path.Combine(dir, name + ".xml")) : null)
    {
      var result = compilation.Emit(pe, xmlDocumentationStream: xml);
      // A failed compile throws with all diagnostics joined one per line, so the first test that
      // asks for the sample fails with the compiler's reasons.
      if (!result.Success)
        throw new InvalidOperationException(string.Join(Environment.NewLine, result.Diagnostics));
    }
    return dll;
  }
}

// A text language whose support answers every request it is capable of with what it was given.
sealed class EditLanguage : Language<PlainText>
{
  /// <summary>
  /// Each variant is registered with RhinoCode when the class's static properties are initialized.
  /// Full declares four capabilities, and DiagnoseOnly declares only diagnostics.
  /// </summary>
  public static EditLanguage Full { get; } = Register(new EditLanguage("tests.editing.full",
    SupportCapabilities.Diagnostics | SupportCapabilities.Formatting | SupportCapabilities.Hover | SupportCapabilities.Completion));

  public static EditLanguage DiagnoseOnly { get; } = Register(new EditLanguage("tests.editing.diagnose", SupportCapabilities.Diagnostics));

  static EditLanguage Register(EditLanguage language)
  {
    // The empty specifier list registers these languages with no storage specifiers.
    RhinoCode.Languages.Register(language, Array.Empty<ILanguageSpecifier>());
    return language;
  }

  readonly EditSupport _support;

  EditLanguage(string taxonomy, SupportCapabilities capabilities)
  {
    Id = new LanguageIdentity("Editing Test", taxonomy, new Version(1, 0));
    _support = new EditSupport(capabilities);
  }

  public override LanguageIdentity Id { get; }
  public override IEnumerable<IStorageFilter> StorageFilters => Array.Empty<IStorageFilter>();
  public override ISupport Support => _support;

  public override PlainText CreateCode() => new PlainText(this);
  public override LanguageLibrary CreateLibrary(Uri uri) => throw new NotImplementedException();
  public override LanguageSourceLibrary CreateLibrary(string name) => throw new NotImplementedException();
}

sealed class EditSupport : LanguageSupport<PlainText>
{
  public EditSupport(SupportCapabilities capabilities) => Capabilities = capabilities;

  public override SupportCapabilities Capabilities { get; }

  // the language's own library is the sample assembly, found by name once it is loaded
  public override EditorLibrary GetLibrary()
  {
    Assembly.LoadFrom(EditSample.WithDocs);
    return GetLibrary(EditSample.Name);
  }

  /// <summary>
  /// One ED1 warning is reported only when the text contains two spaces in a row. For example, "a
  /// b" gives one warning and "a b" gives none.
  /// </summary>
  public override IEnumerable<Diagnostic> Diagnose(SupportRequest request, PlainText code, DiagnoseOptions options) =>
    ((string)code.Text).Contains("  ") ? new[] { new Diagnostic("ED1", DiagnosticSeverity.Warning, "double space") } : Array.Empty<Diagnostic>();

  /// <summary>
  /// Every run of spaces collapses to one, so "a   b" becomes "a b", which Diagnose then passes
  /// without a warning.
  /// </summary>
  public override string Format(SupportRequest request, PlainText code, FormatOptions options) =>
    Regex.Replace(code.Text, " +", " ");

  /// <summary>
  /// Hover, Complete and CompleteSignature echo the position, so a request at 5 answers "hover 5",
  /// "word 5" or "sig 5".
  /// </summary>
  public override IEnumerable<HoverInfo> Hover(SupportRequest request, PlainText code, int position, HoverOptions options) =>
    new[] { new HoverInfo($"hover {position}") };

  public override IEnumerable<CompletionInfo> Complete(SupportRequest request, PlainText code, int position, CompleteOptions options) =>
    new[] { new CompletionInfo($"word {position}", CompletionKind.Text) };

  public override IEnumerable<SignatureInfo> CompleteSignature(SupportRequest request, PlainText code, int position, CompleteSignatureOptions options) =>
    new[] { new SignatureInfo($"sig {position}", "a signature") };
}

sealed class EditWidget { }

// The editor widget's part: the UI methods do nothing, the support requests are opened to the test.
sealed class EditWidgetContext : CodeEditContext<EditWidget>
{
  readonly EditWidget _widget = new();

  /// <summary>
  /// The context is built with EditorTheme.Empty and a fixed editor identity, so only the code and
  /// the options vary between tests.
  /// </summary>
  public EditWidgetContext(Code code, EditorOptions options)
    : base(new EditorIdentity("Editing Test Editor", "tests.editing.editor"), code, options, EditorTheme.Empty) { }

  /// <summary>
  /// These public wrappers let tests await the protected support requests directly, without any UI.
  /// </summary>
  public Task<IEnumerable<HoverInfo>> HoverAt(int position) => HoverAsync(position);
  public Task<IEnumerable<CompletionInfo>> CompleteAt(int position) => CompleteAsync(position);
  public Task<IEnumerable<SignatureInfo>> SignatureAt(int position) => CompleteSignatureAsync(position);

  public override EditWidget GetWidget() => _widget;
  /// <summary>
  /// Every support request uses SupportRequest.Empty, so EditSupport's answers depend only on the
  /// code, the position and the options.
  /// </summary>
  protected override SupportRequest CreateSupportRequest() => SupportRequest.Empty;

  public override Task SetReadOnly(bool readOnly) => Task.CompletedTask;
  protected override Task SetAppearance(Appearance appearance) => Task.CompletedTask;
  protected override Task SetFont(Font font) => Task.CompletedTask;
  protected override Task SetErrorColors() => Task.CompletedTask;
  protected override Task SetLineNumbers(bool linenumbers) => Task.CompletedTask;
  protected override Task SetWhiteSpaces(bool whitespaces) => Task.CompletedTask;
  protected override Task SetWhiteSpaceIndents(bool whitespaceIndents) => Task.CompletedTask;
  protected override Task SetWhiteSpaceIndentSize(int indentSize) => Task.CompletedTask;
  protected override Task SetIndentationGuides(bool indentGuides) => Task.CompletedTask;
  protected override Task SetMiniMap(bool minimap) => Task.CompletedTask;
  public override Task Goto(TextPosition position) => Task.CompletedTask;
  public override Task<TextPosition> GetPosition() => Task.FromResult(TextPosition.Start);
  public override Task<string> GetSelected() => Task.FromResult(string.Empty);
  public override Task TransformSelectedToCase(TextCasing casing) => Task.CompletedTask;
  public override Task Find(TextSearchCriteria criteria) => Task.CompletedTask;
  public override Task GotoFind(TextPosition position) => Task.CompletedTask;
  public override Task ClearFind() => Task.CompletedTask;
  public override Task Break(TextPosition position) => Task.CompletedTask;
  public override Task BreakWithException(TextPosition position, string message, string description) => Task.CompletedTask;
  public override Task ClearBreak(TextPosition position) => Task.CompletedTask;
  public override Task ClearBreak() => Task.CompletedTask;
  public override Task FoldAll() => Task.CompletedTask;
  public override Task UnfoldAll() => Task.CompletedTask;
  public override Task FoldLevel(int level) => Task.CompletedTask;
  public override Task UnfoldLevel(int level) => Task.CompletedTask;
  public override Task FoldRegions() => Task.CompletedTask;
  public override Task UnfoldRegions() => Task.CompletedTask;
}

/*
 * Checks how an assembly-backed editor library builds its tree only when asked. Each test loads a
 * sample assembly, then calls Expand on a path to fill its child paths and entries, going from the
 * root through namespaces, types and member groups. Expanding with a filter prunes branches by
 * kind and search term. Reduce collapses a path and takes its descendants out of the library's own
 * path list. The tests also check that doc-comment summaries feed card descriptions, that
 * namespace-less types appear under each namespace, and that a language hands back its library.
 */
using System.Text.RegularExpressions;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Languages;
using Xunit;

namespace Rhino.Runtime.Code.Tests.Editing;

/// <summary>
/// Joins the host collection, so the one-time Host setup is shared and these tests never run
/// alongside other collections.
/// </summary>
[Collection("host")]
public class EditLibraryTests
{
  /// <summary>
  /// Touching Host makes the runtime run its static constructor, so languages and the platform are
  /// registered before any test body runs.
  /// </summary>
  public EditLibraryTests() => Host.Start();

  /// <summary>
  /// Assert.Single fails unless exactly one child has the title, so every lookup also checks that
  /// sibling titles are unique.
  /// </summary>
  static EditorLibraryPath Child(EditorLibraryPath path, string title) => Assert.Single(path.Paths, p => p.Title == title);

  /// <summary>
  /// Sorting ordinally makes the comparisons independent of the order in which the library lists
  /// children.
  /// </summary>
  static string[] Titles(IEnumerable<EditorLibraryPath> paths) => paths.Select(p => p.Title).OrderBy(t => t, StringComparer.Ordinal).ToArray();

  static string[] Titles(IEnumerable<EditorLibraryEntry> entries) => entries.Select(e => e.Title).OrderBy(t => t, StringComparer.Ordinal).ToArray();

  [Fact]
  public void AssemblyApiExpandsByNamespaceTypeAndMember()
  {
    var library = AssemblyEditorLibrary.FromAssembly(EditSample.WithDocs);
    var changes = 0;
    library.Changed += _ => changes++;
    var root = library.Paths.First();

    // The root starts unexpanded; Expand fills its Paths with one child per namespace.
    library.Expand(root);
    Assert.Equal(EditSample.Name, library.Name);
    Assert.Equal(new[] { "Ed.Extra", "Ed.Shapes" }, Titles(root.Paths));

    var shapes = Child(root, "Ed.Shapes");
    library.Expand(shapes);
    Assert.Equal(new[] { "Color", "IDrawable", "Loose", "Point", "Tools", "Widget" }, Titles(shapes.Paths));
    Assert.Equal(EditorLibraryKind.Enum, Child(shapes, "Color").Kind);
    // An interface is reported with the Class kind, and a static class is told apart by its Static
    // attribute rather than by its kind.
    Assert.Equal(EditorLibraryKind.Class, Child(shapes, "IDrawable").Kind);
    Assert.Equal(EditorLibraryKind.Struct, Child(shapes, "Point").Kind);
    Assert.Equal(EditorLibraryAttribute.Static, Child(shapes, "Tools").Attributes);
    var widget = Child(shapes, "Widget");
    Assert.Equal(EditorLibraryKind.Class, widget.Kind);
    // The description ends with a newline even for a one-line summary.
    Assert.Equal("A widget to test." + Environment.NewLine, widget.Card.Description);

    library.Expand(widget);
    // A type expands into group paths by member category, and the members sit one level further
    // down.
    Assert.Equal(new[] { "Constructors", "Events", "Fields", "Methods", "Properties" }, Titles(widget.Paths));
    Assert.Equal(new[] { "Widget()", "Widget(int)" }, Titles(Child(widget, "Constructors").Entries));
    Assert.Equal(new[] { "Size" }, Titles(Child(widget, "Fields").Entries));
    Assert.Equal(new[] { "Changed" }, Titles(Child(widget, "Events").Entries));
    var properties = Child(widget, "Properties").Entries;
    Assert.Equal(new[] { "Area", "Name" }, Titles(properties));
    Assert.Equal(EditorLibraryAttribute.ReadOnly, properties.Single(e => e.Title == "Area").Attributes);

    var methods = Child(widget, "Methods");
    // Overloaded methods are not listed as entries; they are gathered into one nested path, so
    // Methods holds only the single methods plus that one child path.
    Assert.Equal(new[] { "Create()", "Draw()", "TryFind(string, out int)" }, Titles(methods.Entries));
    Assert.Equal(EditorLibraryAttribute.Static, methods.Entries.Single(e => e.Title == "Create()").Attributes);
    // An entry's Uri is relative and is built from namespace, type, a lower-case group name and
    // the member title.
    Assert.Equal(new Uri("Ed.Shapes/Widget/methods/Draw()", UriKind.Relative), methods.Entries.Single(e => e.Title == "Draw()").Uri);
    var overloads = Assert.Single(methods.Paths);
    Assert.Equal(new[] { "Move(int)", "Move(int, int)" }, Titles(overloads.Entries));

    var color = Child(shapes, "Color");
    library.Expand(color);
    // Enum entries carry their value in the title, as in "Red = 1".
    Assert.Equal(new[] { "Green = 2", "Red = 1" }, Titles(color.Entries));

    // the library's own view of its paths and codes follows the expansion
    var ilibrary = (ILibrary)library;
    Assert.Contains(ilibrary.GetPaths(), p => p.Uri == overloads.Uri);
    Assert.Contains(ilibrary.GetCodes(), c => c.Title == "Move(int, int)");

    library.Reduce(widget);
    Assert.False(widget.IsExpanded);
    Assert.DoesNotContain(ilibrary.GetPaths(), p => p.Uri == overloads.Uri);
    // Changed fires once per Expand or Reduce call: four expands (root, Ed.Shapes, Widget, Color)
    // plus one reduce give 5.
    Assert.Equal(5, changes);
  }

  [Fact]
  public void FilterKeepsOnlyItsKindAndTerm()
  {
    var library = AssemblyEditorLibrary.FromAssembly(EditSample.WithDocs);
    var root = library.Paths.First();

    // by kind alone: every namespace and type is listed, but a type shows only that kind
    var methodsOnly = new EditorLibraryFilter(new Regex(".*"), EditorLibraryKind.Method);
    // With a match-all pattern and the Method kind, namespaces and types are still listed so that
    // methods can be reached.
    library.Expand(root, methodsOnly);
    var shapes = Child(root, "Ed.Shapes");
    library.Expand(shapes, methodsOnly);
    var widget = Child(shapes, "Widget");
    library.Expand(widget, methodsOnly);
    Assert.Equal(new[] { "Methods" }, Titles(widget.Paths));
    // The namespace path is not of the Method kind, so it fails Matches; it is listed only as a
    // way down.
    Assert.False(methodsOnly.Matches((ILibraryPath)shapes));

    // by term and kind from the root: only the branches leading to a match are kept
    library.Expand(root, new EditorLibraryFilter("Move", EditorLibraryKind.Method));
    shapes = Assert.Single(root.Paths);
    Assert.Equal("Ed.Shapes", shapes.Title);
    widget = Assert.Single(shapes.Paths);
    Assert.Equal("Widget", widget.Title);
    var methods = Assert.Single(widget.Paths);
    // Create, Draw and TryFind fail the term, so Methods has no entries of its own; the matches
    // sit in its overload path.
    Assert.Empty(methods.Entries);
    Assert.Equal(new[] { "Move(int)", "Move(int, int)" }, Titles(Assert.Single(methods.Paths).Entries));
  }

  [Fact]
  public void TypeWithNoNamespaceIsListedInEveryNamespace()
  {
    var library = AssemblyEditorLibrary.FromAssembly(EditSample.WithDocs);
    var root = library.Paths.First();
    library.Expand(root);

    // A type without a namespace does not produce an empty-titled namespace node.
    Assert.DoesNotContain(root.Paths, p => string.IsNullOrEmpty(p.Title));
    foreach (var nameSpace in root.Paths)
    {
      library.Expand(nameSpace);
      // Child requires exactly one Loose under each namespace.
      var loose = Child(nameSpace, "Loose");
      library.Expand(loose);
      Assert.Equal(new[] { "Spin()" }, Titles(Child(loose, "Methods").Entries));
    }
  }

  [Fact]
  public void AssemblyWithoutXmlDocHasNoSummaries()
  {
    var library = AssemblyEditorLibrary.FromAssembly(EditSample.WithoutDocs);
    var root = library.Paths.First();
    library.Expand(root);
    var shapes = Child(root, "Ed.Shapes");
    library.Expand(shapes);

    // with no doc file nothing is excluded and no card has a summary
    Assert.Contains(shapes.Paths, p => p.Title == "Hidden");
    // Without summaries the description is the trailing newline alone.
    Assert.All(shapes.Paths, p => Assert.Equal(Environment.NewLine, p.Card.Description));
  }

  [Fact]
  public void LanguageSupportGivesItsLibrary()
  {
    var language = EditLanguage.Full;

    // The library is looked up by language id alone and comes back as an AssemblyEditorLibrary
    // over the sample assembly.
    var library = EditorLibrary.FromLanguage(language.Id);

    var assemblyLibrary = Assert.IsType<AssemblyEditorLibrary>(library);
    Assert.Equal(EditSample.Name, assemblyLibrary.Name);
    var root = library.Paths.First();
    library.Expand(root);
    var shapes = Child(root, "Ed.Shapes");
    library.Expand(shapes);
    Assert.Equal("A widget to test." + Environment.NewLine, Child(shapes, "Widget").Card.Description);
  }
}

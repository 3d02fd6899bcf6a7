/*
 * Checks how RhinoCode turns text, files, storage entries and saved state into code objects,
 * picking the language from a hash-bang line or from a file extension. The static constructor
 * registers a console file storage site and two LangTestLanguage members of one family, which
 * later tests tell apart by taxon. FileOf writes every file under one temp folder. Other tests
 * cover lazily registered languages that load in the background or fail to load. The template,
 * source and folder libraries are also covered, including serializer round trips through a
 * dictionary archive.
 */
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Storage.Local;
using Xunit;

namespace Rhino.Runtime.Code.Tests.Languages;

[Collection("host")]
public class LanguageTests
{
  static readonly string Folder = Directory.CreateTempSubdirectory("languagetests-").FullName;

  static LanguageTests()
  {
    RhinoCode.StorageSites.Register(new ConsoleFileStorageSite());
    // The eager member has minor version 9 and the plain one 0; a .langtest file without a
    // hash-bang resolves to the eager one.
    RhinoCode.Languages.Register(new LangTestLanguage("languagetests.eager.langtest", 9), LangTestLanguage.Specifiers);
    RhinoCode.Languages.Register(new LangTestLanguage("languagetests.plain.langtest", 0), LangTestLanguage.Specifiers);
  }

  public LanguageTests() => Host.Start();

  static Uri FileOf(string name, string text)
  {
    var path = Path.Combine(Folder, name);
    // Creates any subfolder named in the file name, such as sub or lib, before writing.
    Directory.CreateDirectory(Path.GetDirectoryName(path));
    File.WriteAllText(path, text);
    return new Uri(path);
  }

  [Fact]
  public void CreateCodeFromHashBangTextGivesPlainText()
  {
    var text = "#! rhinocode.builtin.text\nhello world";

    var code = RhinoCode.CreateCode(text);

    var plain = Assert.IsType<PlainText>(code);
    Assert.Equal(text, (string)plain.Text);
    Assert.Equal("rhinocode.builtin.text", plain.Language.Id.Taxon.ToString());
  }

  [Fact]
  public void CreateCodeWithoutLanguageIsRefused()
  {
    // Text without a hash-bang names no language, so creation throws; the Try form returns false
    // and a null code instead.
    Assert.Throws<CodeLanguageNotFoundException>(() => RhinoCode.CreateCode("no language names this text"));
    Assert.False(RhinoCode.TryCreateCode("#! no.such.language\n", out var code));
    Assert.Null(code);
  }

  [Fact]
  public void BuiltInLanguagesAreFoundByExtension()
  {
    // A .gitignore file has no name before its dot and still maps to the gitDotFile language.
    foreach (var (name, language) in new[] { ("a.txt", "text"), ("a.json", "json"), ("a.yml", "yaml"), (".gitignore", "gitDotFile") })
    {
      var code = RhinoCode.CreateCode(FileOf(name, "first line\n"));

      Assert.Equal("rhinocode.builtin." + language, code.Language.Id.Taxon.ToString());
      Assert.Equal(name, code.Title);
      Assert.Equal("first line\n", (string)code.Text);
    }
  }

  [Fact]
  public void CreateCodeFromStorageAndFromCodeKeepsWhatIsGiven()
  {
    var uri = FileOf("b.json", "{}");
    Assert.Equal("{}", (string)RhinoCode.CreateCode(uri.GetStorage()).Text);

    var source = new SourceCode("title", "#! rhinocode.builtin.json\n{}");
    // CodeState carries its own language spec, so its code is YAML although nothing in its text
    // says so.
    var state = new CodeState(Guid.NewGuid(), LanguageSpec.Yaml, "state", "a: 1", null, string.Empty, [], [], string.Empty);
    var entry = new StorageEntry(uri);
    var created = new[] { RhinoCode.CreateCode(source), state.CreateCode(), RhinoCode.CreateCode(entry) };

    foreach (var (given, code) in new ICode[] { source, state, entry }.Zip(created))
    {
      Assert.Equal(given.Id, code.Id);
      Assert.Equal(given.Title, code.Title);
    }
    Assert.Equal(source.Text, (string)created[0].Text);
    Assert.Equal("rhinocode.builtin.json", created[0].Language.Id.Taxon.ToString());
    Assert.Equal("a: 1", (string)created[1].Text);
    Assert.Equal("rhinocode.builtin.yaml", created[1].Language.Id.Taxon.ToString());
    Assert.Equal("{}", (string)created[2].Text);
  }

  [Fact]
  public void StorageEntryPlacesARelativeCodeUnderItsBase()
  {
    FileOf("sub/c.txt", "under base");
    // The relative state has no folder of its own and is resolved against the base, while the
    // absolute one is refused when a base is given.
    var relative = new CodeState(Guid.NewGuid(), LanguageSpec.PlainText, "c", "", new Uri("sub/c.txt", UriKind.Relative), "", [], [], "");
    var absolute = new CodeState(Guid.NewGuid(), LanguageSpec.PlainText, "c", "", new Uri(Path.Combine(Folder, "c.txt")), "", [], [], "");
    var baseUri = new Uri(Folder + "/");

    var entry = new StorageEntry(relative, baseUri);

    Assert.Equal(new Uri(Path.Combine(Folder, "sub/c.txt")), entry.Uri);
    Assert.Equal("under base", (string)entry.CreateCode().Text);
    Assert.Throws<StorageException>(() => new StorageEntry(absolute, baseUri));
  }

  [Fact]
  public void UnknownOrMissingFileIsRefused()
  {
    var unknown = FileOf("d.unclaimed", "text");

    Assert.Throws<CodeLanguageNotFoundException>(() => RhinoCode.CreateCode(unknown));
    Assert.False(RhinoCode.TryCreateCode(unknown, out var code));
    Assert.Null(code);
    // A missing file also gives false instead of throwing.
    Assert.False(RhinoCode.TryCreateCode(new Uri(Path.Combine(Folder, "missing.txt")), out code));
  }

  [Fact]
  public void HashBangInAFileBeatsItsExtensionWithinTheFamily()
  {
    var plain = new StorageEntry(FileOf("e.langtest", "no hash-bang"));
    var marked = new StorageEntry(FileOf("f.langtest", "#! languagetests.plain.langtest\ntext"));

    Assert.Equal("languagetests.eager.langtest", RhinoCode.CreateCode(plain.Uri).Language.Id.Taxon.ToString());
    // Without readText only the extension is looked at, which gives the family spec; with
    // readText, the hash-bang line narrows it to the plain member.
    Assert.Equal(LangTestLanguage.Family, RhinoCode.Languages.QuerySpec(marked));
    Assert.Equal("languagetests.plain.langtest", RhinoCode.Languages.QuerySpec(marked, readText: true).Taxon.ToString());
    Assert.Equal("languagetests.plain.langtest", RhinoCode.Languages.QueryLatest(marked, readText: true).Id.Taxon.ToString());
    Assert.Equal("languagetests.plain.langtest", RhinoCode.CreateCode(marked.Uri).Language.Id.Taxon.ToString());
  }

  [Fact]
  public void LazyLanguageLoadsWhenWaitedFor()
  {
    var spec = new LanguageSpec("languagetests.lazy.langtest");
    LangTestLanguage loaded = null;
    // Registration does not run the factory, so the language is not usable yet and the creation
    // right after fails.
    RhinoCode.Languages.Register(spec, LangTestLanguage.Specifiers, () => loaded = new LangTestLanguage("languagetests.lazy.langtest", 1, initializing: true));
    var text = "#! languagetests.lazy.langtest\nlazy";

    Assert.False(RhinoCode.TryCreateCode(text, out _));

    // When this returns, the factory has run and loaded is set, but its status stays initializing
    // until the delayed EndInit.
    RhinoCode.Languages.WaitLoadComplete(spec, new ProgressStatusResponder());
    var status = ((ILanguage)loaded).Status;
    // Two threads wait at once to check that every waiter is released; the 5-second bound fails
    // the test instead of letting it hang.
    var waiters = Enumerable.Range(0, 2).Select(_ => Task.Factory.StartNew(status.WaitReady, TaskCreationOptions.LongRunning)).ToArray();
    Assert.True(Task.WaitAll(waiters, TimeSpan.FromSeconds(5)));
    RhinoCode.Languages.WaitStatusComplete(spec);

    Assert.True(((ILanguage)loaded).Status.IsComplete);
    Assert.Same(loaded, RhinoCode.CreateCode(text).Language);
  }

  [Fact]
  public void LanguageThatFailsToLoadIsNotFound()
  {
    var spec = new LanguageSpec("languagetests.broken.langtest");
    RhinoCode.Languages.Register(spec, LangTestLanguage.Specifiers, () => throw new InvalidOperationException("does not load"));

    RhinoCode.Languages.WaitStatusComplete(spec);

    // A failed load leaves no language for the spec, so QueryLatest gives null and hash-bang
    // creation throws.
    Assert.Null(RhinoCode.Languages.QueryLatest(spec));
    Assert.Throws<CodeLanguageNotFoundException>(() => RhinoCode.CreateCode("#! languagetests.broken.langtest\n"));
  }

  [Fact]
  public void TemplateLibraryAddsTraversesAndFinds()
  {
    var library = new TemplateLibrary(LanguageSpec.JSON);
    library.Add("empty", "{}");
    library.Add(new SourceCode("list", "[]"));

    var templates = library.Traverse().Codes.ToArray();
    // FindCode looks the template up by the id that Traverse reported.
    var found = library.FindCode(templates.Single(t => t.Title == "list").Id);
    var code = found.CreateCode();

    Assert.Equal(["empty", "list"], templates.Select(t => t.Title).Order());
    Assert.Equal("[]", (string)code.Text);
    Assert.Equal("list", code.Title);
    Assert.Equal("rhinocode.builtin.json", code.Language.Id.Taxon.ToString());
    // A code made from a template gets a fresh id, whereas CreateCode from a SourceCode keeps the
    // id it was given.
    Assert.NotEqual(found.Id, code.Id);
    // Adding a second template with the same title throws.
    Assert.Throws<LibraryCodeExistsException>(() => library.Add("empty", "{}"));
  }

  [Fact]
  public void LanguageSourceLibraryRoundTripsThroughItsSerializer()
  {
    var language = RhinoCode.Languages.QueryLatest(new LanguageSpec("languagetests.eager.langtest"));
    var library = language.CreateLibrary("tools");
    library.Add(new SourceCode("one", "first"));
    library.Add(new SourceCode("two", "second"));

    var archive = new Dictionary<string, object>();
    // Writer and Reader share the dictionary, so what is written is read straight back.
    DataSerializerAttribute.Write<ILanguageLibrary>(Archive.Writer(archive), library);
    var read = DataSerializerAttribute.Read<ILanguageLibrary>(Archive.Reader(archive), typeof(ILanguageLibrary));

    var copy = Assert.IsAssignableFrom<LanguageSourceLibrary>(read);
    Assert.Equal("tools", copy.Name);
    // The copy's language spec equals the id of the language that made the library.
    Assert.Equal(language.Id, copy.LanguageSpec);
    Assert.Equal(["first", "second"], copy.GetCodes().Select(c => c.Text).Order());
  }

  [Fact]
  public void LanguageLibraryListsItsFolderAndRoundTrips()
  {
    FileOf("lib/g.langtest", "in library");
    FileOf("lib/h.txt", "not in the family");
    var language = RhinoCode.Languages.QueryLatest(new LanguageSpec("languagetests.plain.langtest"));
    var library = language.CreateLibrary(new Uri(Path.Combine(Folder, "lib") + "/"));

    // Only g.langtest is listed; h.txt in the same folder is left out.
    var entry = Assert.Single(library.GetCodes());
    var code = entry.CreateCode();
    Assert.Equal("in library", (string)code.Text);
    Assert.Same(language, code.Language);

    var archive = new Dictionary<string, object>();
    DataSerializerAttribute.Write<ILanguageLibrary>(Archive.Writer(archive), library);
    var read = DataSerializerAttribute.Read<ILanguageLibrary>(Archive.Reader(archive), typeof(ILanguageLibrary));

    Assert.IsAssignableFrom<LanguageLibrary>(read);
    // The round trip keeps the folder Base, and the copy lists the same file again.
    Assert.Equal(library.Base, read.Base);
    Assert.Equal("g.langtest", Assert.Single(read.GetCodes()).Title);
  }
}

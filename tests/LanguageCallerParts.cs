/*
 * Defines a test language over plain text whose libraries exist only as types: both library kinds
 * throw NotSupportedException for every build call. Each instance takes its taxon and minor
 * version from the constructor, so several members of one family can be registered and the tests
 * can check which one is picked. When initializing is set, the language marks its status as
 * initializing and ends that on a continuation about 200 ms later. This lets the tests wait on a
 * language that loads lazily.
 */
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Tests.Languages;

// The caller's language for these tests: family "langtest", files *.langtest, text code; its libraries
// are the language's own part (nothing here builds them).
sealed class LangTestLanguage : Language<PlainText>
{
  public static LanguageSpec Family { get; } = new LanguageSpec("*.*.langtest");
  public static ILanguageSpecifier[] Specifiers { get; } = { new StorageExtensionLanguageSpecifier("LangTest (*.langtest)", "langtest", Family) };

  public LangTestLanguage(string taxon, int minor, bool initializing = false)
  {
    Id = new LanguageIdentity("LangTest", taxon, new Version(1, minor));
    if (initializing)
    {
      Status.BeginInit();
      // EndInit is not awaited, so the constructor returns while the status is still initializing.
      Task.Delay(200).ContinueWith(_ => Status.EndInit());
    }
  }

  public override LanguageIdentity Id { get; }
  public override IEnumerable<IStorageFilter> StorageFilters => Specifiers;
  public override PlainText CreateCode() => new PlainText(this);
  /// <summary>
  /// Library paths are given the language's id as their spec and the shared Family as their file
  /// family.
  /// </summary>
  public override LanguageLibrary CreateLibrary(Uri uri) => new FolderLibrary(Id, uri);
  public override LanguageSourceLibrary CreateLibrary(string name) => new SourceLibrary(Id, name);

  sealed class FolderLibrary : LanguageLibrary
  {
    public FolderLibrary(LanguageSpec spec, Uri uri) : base(spec, Family, uri) { }
    public override bool TryBuild(LibraryBuildContext context, out CompileReference reference, out Diagnosis diagnosis) => throw new NotSupportedException();
    public override CompileReference Build(LibraryBuildContext context) => throw new NotSupportedException();
    public override LanguageSourceLibrary CreateSourceLibrary() => throw new NotSupportedException();
  }

  sealed class SourceLibrary : LanguageSourceLibrary
  {
    public SourceLibrary(LanguageSpec spec, string name) : base(spec, name) { }
    public override bool TryBuild(LibraryBuildContext context, out CompileReference reference, out Diagnosis diagnosis) => throw new NotSupportedException();
    public override CompileReference Build(LibraryBuildContext context) => throw new NotSupportedException();
  }
}

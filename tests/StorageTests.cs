/*
 * Exercises local file storage, folder libraries and code storage against a temporary directory
 * that each test creates in its constructor and deletes in Dispose. Changes made on disk reach
 * storages and libraries through events raised on other threads, so the tests poll with WaitFor,
 * and lists shared with event handlers are guarded by locks or Interlocked. The file storage site
 * is registered once in the shared registry, which resolves plain file URIs to storages and
 * folders to libraries.
 */
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Storage.Local;
using Xunit;

namespace Rhino.Runtime.Code.Tests.Storage;

[Collection("host")]
public sealed class StorageTests : IDisposable
{
  readonly string _dir;

  public StorageTests()
  {
    Host.Start();
    if (!RhinoCode.StorageSites.OfType<ConsoleFileStorageSite>().Any())
      RhinoCode.StorageSites.Register(new ConsoleFileStorageSite());

    _dir = Path.Combine(Path.GetTempPath(), "rhinocode-storage-" + Guid.NewGuid().ToString("N"));
    Directory.CreateDirectory(_dir);
  }

  public void Dispose()
  {
    // Errors on delete are ignored, since a watcher or a read-only file can still hold the
    // directory.
    try { Directory.Delete(_dir, true); } catch { }
  }

  string WriteFile(string name, string text)
  {
    var path = Path.Combine(_dir, name);
    Directory.CreateDirectory(Path.GetDirectoryName(path));
    File.WriteAllText(path, text);
    return path;
  }

  /// <summary>
  /// Polls every 20 ms for up to five seconds and reports false on timeout, instead of hanging,
  /// when an event never arrives.
  /// </summary>
  static bool WaitFor(Func<bool> condition)
  {
    var until = DateTime.UtcNow.AddSeconds(5);
    while (!condition())
    {
      if (DateTime.UtcNow > until)
        return false;
      Thread.Sleep(20);
    }
    return true;
  }

  static string Text(StorageState state) => state.Data.GetCharacters();

  // a local file read, written, restored and watched through the registered file site
  [Fact]
  public void LocalFileLoadsStoresRestoresAndReportsDiskChanges()
  {
    var path = WriteFile("one.txt", "first");

    var storage = new Uri(path).GetStorage();

    Assert.IsType<FileStorage>(storage);
    var first = storage.Load();
    Assert.Equal("first", Text(first));
    // WriteAllText encodes U+FEFF as the three UTF-8 bytes of a byte order mark; Characters drops
    // it while Bytes keep it, so decoding from byte 3 gives the same text.
    var bom = new StorageCharData(new Uri(WriteFile("bom.txt", "\uFEFFhéllo")).GetStorage().Load().Data);
    Assert.Equal("héllo", bom.Characters);
    Assert.Equal("héllo", bom.Encoding.GetString(bom.Bytes, 3, bom.Bytes.Length - 3));
    storage.Store(new StorageCharData("second"));
    Assert.Equal("second", File.ReadAllText(path));
    // One state comes from the load and one from the store.
    Assert.Equal(2, storage.States.Count());

    // Restoring an earlier state writes its text back to the file.
    storage.Restore(first);
    Assert.Equal("first", File.ReadAllText(path));

    var kinds = new List<StorageChangeKind>();
    // Change events arrive on a watcher thread, so both adding and reading the list take the lock.
    storage.Changed += (s, e) => { lock (kinds) kinds.Add(((StorageChangedEventArgs)e).Kind); };
    storage.Events = true;
    bool Saw(StorageChangeKind kind) { lock (kinds) return kinds.Contains(kind); }

    File.WriteAllText(path, "changed on disk");
    Assert.True(WaitFor(() => Saw(StorageChangeKind.Changed)));
    // After an outside change the storage counts as expired until it is loaded again, and the load
    // then returns the disk's text.
    Assert.True(storage.IsExpired);
    Assert.Equal("changed on disk", Text(storage.Load()));

    File.Delete(path);
    Assert.True(WaitFor(() => Saw(StorageChangeKind.Deleted)));
    Assert.True(storage.IsDeleted);

    File.WriteAllText(path, "back again");
    // Re-creating the file clears IsDeleted; waiting for it first makes sure the rename is seen
    // against an existing file.
    Assert.True(WaitFor(() => !storage.IsDeleted));
    var renamed = Path.Combine(_dir, "renamed.txt");
    File.Move(path, renamed);
    Assert.True(WaitFor(() => Saw(StorageChangeKind.Renamed)));
    // A rename on disk moves the storage's Uri to the new path.
    Assert.Equal(new Uri(renamed), storage.Uri);
    storage.Dispose();
  }

  static string[] Titles(ILibrary library) => library.GetCodes().Select(c => c.Title).OrderBy(t => t).ToArray();

  // a local folder opened eagerly as a mutable library that follows the disk
  [Fact]
  public void FolderOpensAsMutableLibraryAndFollowsTheDisk()
  {
    WriteFile("a.txt", "a");
    WriteFile("sub/b.txt", "b");

    // Asking for the eager library type yields a mutable directory library that already lists
    // files in subfolders, here sub/b.txt.
    Assert.True(RhinoCode.StorageSites.TryQuerySites(new Uri(_dir), LanguageSpec.Any, out IStorageSiteLibrary queried));

    var library = Assert.IsType<StorageSiteMutableDirectoryLibrary>(queried);
    Assert.Equal(new[] { "a.txt", "b.txt" }, Titles(library));
    var changes = 0;
    library.Changed += _ => Interlocked.Increment(ref changes);
    library.Events = true;

    // Add writes the file under the library root at once, but the listing only gains it once the
    // watcher reports the change, hence the wait.
    Assert.True(library.Add(new SourceCode("added", new Uri("c.txt", UriKind.Relative))));
    Assert.Equal("added", File.ReadAllText(Path.Combine(_dir, "c.txt")));
    Assert.True(WaitFor(() => Titles(library).Contains("c.txt")));
    Assert.True(library.Move(new Uri("c.txt", UriKind.Relative), new Uri("d.txt", UriKind.Relative)));
    Assert.True(WaitFor(() => Titles(library).SequenceEqual(new[] { "a.txt", "b.txt", "d.txt" })));
    // Remove deletes the file at once, so the next line needs no wait.
    Assert.True(library.Remove(new Uri("d.txt", UriKind.Relative)));
    Assert.False(File.Exists(Path.Combine(_dir, "d.txt")));

    // The counter is read before the outside write so the wait looks for a change made after it.
    var seen = Volatile.Read(ref changes);
    WriteFile("e.txt", "made on disk");
    Assert.True(WaitFor(() => Volatile.Read(ref changes) > seen));
    Assert.Equal(new[] { "a.txt", "b.txt", "e.txt" }, Titles(library));
    library.Events = false;
  }

  // a local folder opened lazily, expanded and reduced one path at a time
  [Fact]
  public void FolderOpensAsFastLibraryThatExpandsAndReduces()
  {
    WriteFile("a.txt", "a");
    WriteFile("sub/b.txt", "b");

    // Asking for the fast library type yields a lazy library that lists nothing until a path is
    // expanded.
    Assert.True(RhinoCode.StorageSites.TryQuerySites(new Uri(_dir), LanguageSpec.Any, out IStorageSiteFastLibrary queried));

    var library = Assert.IsType<StorageSiteMutableFastDirectoryLibrary>(queried);
    var root = new LibraryPath(StorageExtensions.EmptyUri);
    var sub = new LibraryPath(new Uri("sub/", UriKind.Relative));

    Assert.Empty(library.GetCodes());
    library.Expand(root);
    // Expanding the root lists only its own files; sub/b.txt appears once sub is expanded and goes
    // again when sub is reduced.
    Assert.Equal(new[] { "a.txt" }, Titles(library));
    Assert.False(library.IsExpanded(sub));
    library.Expand(sub);
    Assert.True(library.IsExpanded(sub));
    Assert.Equal(new[] { "a.txt", "b.txt" }, Titles(library));
    library.Reduce(sub);
    Assert.Equal(new[] { "a.txt" }, Titles(library));

    var archive = new Dictionary<string, object>();
    library.Write(Archive.Writer(archive));
    library.Read(Archive.Reader(archive));
    var changes = 0;
    library.Changed += _ => Interlocked.Increment(ref changes);
    library.Events = true;
    library.Expand(sub);
    WriteFile("sub/c.txt", "made on disk");
    Assert.True(WaitFor(() => Volatile.Read(ref changes) > 0));
    library.Expand(root);
    library.Expand(sub);
    // Expanding again lists c.txt, which was written to disk after sub was first expanded.
    Assert.Equal(new[] { "a.txt", "b.txt", "c.txt" }, Titles(library));
    library.Events = false;
  }

  // a code stored to a file and loaded back, restored to an earlier state, staged and unstaged
  [Fact]
  public void CodeStoresLoadsRestoresAndStages()
  {
    var path = WriteFile("code.txt", "first");
    var code = RhinoCode.CreateCode(new Uri(path));
    Assert.Equal("first", (string)code.Text);
    Assert.Equal(StorageStatus.Current, code.StoredStatus);
    // The state from the first load is kept to restore later.
    var first = code.Storage.LastState;

    code.Text.Set("second");
    // Editing the text marks the code expired against its stored file until Store writes it.
    Assert.Equal(StorageStatus.Expired, code.StoredStatus);
    code.Store();
    Assert.Equal("second", File.ReadAllText(path));
    Assert.Equal(StorageStatus.Current, code.StoredStatus);

    code.Restore(first);
    Assert.Equal("first", (string)code.Text);
    Assert.Equal("first", File.ReadAllText(path));

    var copy = new Uri(Path.Combine(_dir, "copy.txt"));
    // Storing into another storage moves the code onto it, so its Uri becomes the copy.
    code.Store(copy.GetStorage());
    Assert.Equal(copy, code.Uri);
    Assert.Equal("first", (string)RhinoCode.CreateCode(copy).Text);

    // Staging writes the text into the runtime's stage directory; an edit after that expires the
    // staged copy, and UnStage brings the staged text back.
    code.Stage();
    Assert.Equal(Path.GetFullPath(RhinoCode.Stage.Directory), Path.GetDirectoryName(code.StageStorage.Uri.ToPath()));
    Assert.Equal(StageStatus.Current, code.StoredStageStatus);
    code.Text.Set("edited");
    Assert.Equal(StageStatus.Expired, code.StoredStageStatus);
    code.UnStage();
    Assert.Equal("first", (string)code.Text);

    var other = RhinoCode.CreateCode(new Uri(WriteFile("other.txt", "other")));
    // A code can unstage from another code's stage file, taking its text.
    other.UnStage(code.StageStorage.Uri);
    Assert.Equal("first", (string)other.Text);
  }

  [Fact]
  public void FileDeletedUnderAStorageFailsToLoad()
  {
    var path = WriteFile("gone.txt", "here");
    var code = RhinoCode.CreateCode(new Uri(path));
    // Events are turned on so the storage notices the deletion.
    code.Storage.Events = true;

    File.Delete(path);

    Assert.True(WaitFor(() => code.Storage.IsDeleted));
    Assert.Equal(StorageStatus.Expired, code.StoredStatus);
    Assert.Throws<StorageException>(() => code.Storage.Load());
    Assert.False(code.TryLoad());
    // A failed load leaves the code's text as it was.
    Assert.Equal("here", (string)code.Text);
    code.Storage.Dispose();
  }

  [Fact]
  public void ReadOnlyFileRefusesAStore()
  {
    var path = WriteFile("locked.txt", "locked");
    // The read-only attribute makes the storage report read-only, so Store throws, TryStore
    // returns false and the file keeps its text.
    File.SetAttributes(path, FileAttributes.ReadOnly);
    var code = RhinoCode.CreateCode(new Uri(path));

    code.Text.Set("changed");

    Assert.True(code.Storage.IsReadOnly);
    Assert.Throws<ReadOnlyStorageException>(() => code.Store());
    Assert.False(code.TryStore());
    Assert.Equal("locked", File.ReadAllText(path));
  }

  [Fact]
  public void MoveOntoAnExistingEntryIsRefused()
  {
    WriteFile("a.txt", "a");
    WriteFile("b.txt", "b");
    var library = new StorageSiteMutableDirectoryLibrary(new Uri(_dir));

    // Moving onto an existing entry throws IOException through the library and through the site
    // alike, and both files keep their text.
    Assert.Throws<IOException>(() => library.Move(new Uri("a.txt", UriKind.Relative), new Uri("b.txt", UriKind.Relative)));
    Assert.Throws<IOException>(() => RhinoCode.StorageSites.OfUri(new Uri(_dir)).First()
      .Move(new Uri(Path.Combine(_dir, "a.txt")), new Uri(Path.Combine(_dir, "b.txt"))));
    Assert.Equal("a", File.ReadAllText(Path.Combine(_dir, "a.txt")));
    Assert.Equal("b", File.ReadAllText(Path.Combine(_dir, "b.txt")));
    // Add onto an existing name returns false and leaves the file as it was.
    Assert.False(library.Add(new SourceCode("again", new Uri("a.txt", UriKind.Relative))));
    Assert.Equal("a", File.ReadAllText(Path.Combine(_dir, "a.txt")));
  }
}

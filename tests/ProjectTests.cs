/*
 * Exercises loading, storing, staging and read-only refusal of projects through a small project
 * server that the test registers, plus the value rules of project versions, identities and build
 * targets. RhinoCode.ProjectServers picks TestProjectServer from a file uri by extension and gets
 * a TestProject from CreateProject. The project's Read and Write then turn the stored characters
 * into identity fields and back. Each ProjectTests instance makes its own temp directory, deletes
 * it in Dispose, and makes sure a file storage site and the server are registered before use.
 */
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Storage.Local;
using Xunit;
using PlatformHost = Rhino.Runtime.Code.Platform.Host;

namespace Rhino.Runtime.Code.Tests.Hosting;

// The caller's part: a project server that reads "*.testproj" files (and "*.lockedproj" ones it
// may not write), and its project, kept in the file as "key=value" lines.
public sealed class TestProjectServer : ProjectServer
{
  /// <summary>
  /// A single shared instance, so tests can compare a project's Server with Assert.Same.
  /// </summary>
  public static TestProjectServer Instance { get; } = new TestProjectServer();

  public override ProjectServerIdentity Id { get; } = new ProjectServerIdentity("Tests Hosting Projects", "tests.hosting.projects");
  public override IPlatform Platform => TestPlatform.Instance;
  /// <summary>
  /// The boolean on the second filter is what makes storing a *.lockedproj project throw
  /// ProjectReadOnlyStorageException in ReadOnlyProjectStorageIsNotWritten.
  /// </summary>
  public override IEnumerable<IStorageFilter> StorageFilters { get; } = new IStorageFilter[]
  {
    new StorageExtensionFilter("Test project (*.testproj)", "testproj"),
    new StorageExtensionFilter("Locked test project (*.lockedproj)", true, "lockedproj"),
  };

  public override IProject CreateProject() => new TestProject(this);
  /// <summary>
  /// This server supplies no arguments, always prepares a context and handles no endpoint.
  /// </summary>
  public override IEnumerable<Param> GetArguments(LanguageSpec languageSpec) => Array.Empty<Param>();
  public override IEnumerable<Param> GetArguments(IProject project, Code code) => Array.Empty<Param>();
  public override bool TryPrepareContext(LanguageSpec languageSpec, RunContext context) => true;
  public override bool TryPrepareContext(IProject project, Code code, RunContext context) => true;
  public override bool TryInvoke(string endpoint, InvokeContext context) => false;
}

public sealed class TestProjectCode : ProjectCode
{
  public TestProjectCode(ICode code) : base(code) { }
  /// <summary>
  /// The clone is built with the current entry as its source code.
  /// </summary>
  public override ProjectCode Clone() => new TestProjectCode(this);
}

public sealed class TestProjectPath : ProjectPath
{
  public TestProjectPath(Guid id, Uri uri) : base(id, uri) { }
}

public sealed class TestProject : Project<TestProjectCode, TestProjectPath, ProjectIdentity, ProjectSettings, ProjectLibraries, ProjectResources>
{
  /// <summary>
  /// Identity and Settings start empty; Read replaces Identity when the project is loaded from
  /// storage.
  /// </summary>
  public TestProject(IProjectServer server)
  {
    Server = server;
    Identity = new ProjectIdentity();
    Settings = new ProjectSettings();
  }

  public override ProjectIdentity Identity { get; protected set; }
  public override ProjectSettings Settings { get; protected set; }
  public override IProjectServer Server { get; }
  public override IEnumerable<ProjectBuildTarget> BuildTargets => Array.Empty<ProjectBuildTarget>();
  public override IEnumerable<ProjectPublishTarget> PublishTargets => Array.Empty<ProjectPublishTarget>();

  public override TestProjectCode Add(TestProjectCode code) { LockAndAdd(code); return code; }
  /// <summary>
  /// The path is ignored; the code is added as if no path were given.
  /// </summary>
  public override TestProjectCode Add(TestProjectPath path, TestProjectCode code) => Add(code);
  /// <summary>
  /// Always false: nothing is ever removed.
  /// </summary>
  public override bool Remove(TestProjectPath path) => false;
  public override void Build(PlatformHost host, ProjectBuildTarget target, IProgress<ProgressReport> progress) { }
  public override void Publish(PlatformHost host, ProjectPublishTarget target, IProgress<ProgressReport> progress) { }
  protected override TestProjectCode CreateCode(ICode code) => new TestProjectCode(code);
  /// <summary>
  /// Paths carry the project's own Id.
  /// </summary>
  protected override TestProjectPath CreatePath(Uri uri) => new TestProjectPath(Id, uri);

  /// <summary>
  /// Writes the same "key=value" lines that Read parses and that WriteProject creates. Only the
  /// publisher's email is kept, so a publisher name does not survive a store and load.
  /// </summary>
  protected override StorageData Write(StorageState currentState, StorableSerializerContext context) =>
    new StorageCharData($"id={Id}\nname={Identity.Name}\nversion={Identity.Version}\npublisher={Identity.Publisher.Email}\n");

  protected override void Read(StorageState currentState)
  {
    // Blank lines are dropped, and each line is split at its first '=' only, so "name=a=b" gives
    // name "a=b". A repeated key makes ToDictionary throw, and a missing key makes the lookups
    // below throw KeyNotFoundException.
    var values = currentState.Data.GetCharacters()
      .Split('\n', StringSplitOptions.RemoveEmptyEntries)
      .Select(l => l.Split('=', 2))
      .ToDictionary(p => p[0], p => p[1]);
    // Restoring Id keeps the project's identity across a stage and unstage, which the staging test
    // checks.
    Id = Guid.Parse(values["id"]);
    Identity = new ProjectIdentity(values["name"], new ProjectVersion(values["version"]))
    {
      Publisher = new PublisherIdentity(values["publisher"]),
    };
  }
}

[Collection("host")]
public class ProjectTests : IDisposable
{
  /// <summary>
  /// A fresh directory per test instance, so runs never see each other's files.
  /// </summary>
  readonly string _dir = Path.Combine(Path.GetTempPath(), "rhinocode-tests-projects-" + Guid.NewGuid().ToString("N"));

  public ProjectTests()
  {
    Host.Start();
    Directory.CreateDirectory(_dir);
    // A file storage site is added only when none handles the file scheme yet.
    if (!RhinoCode.StorageSites.OfFileScheme().Any())
      RhinoCode.StorageSites.Register(new ConsoleFileStorageSite());
    RhinoCode.ProjectServers.Register(TestProjectServer.Instance);
  }

  public void Dispose() => Directory.Delete(_dir, true);

  string WriteProject(string name)
  {
    var path = Path.Combine(_dir, name);
    // Same layout as TestProject.Write produces.
    File.WriteAllText(path, $"id={Guid.NewGuid()}\nname=Demo\nversion=1.2.3\npublisher=someone@example.com\n");
    return path;
  }

  [Fact]
  public void ProjectLoadsFromFileStoresAndStages()
  {
    var path = WriteProject("demo.testproj");

    // The ".testproj" extension is what selects TestProjectServer.
    var project = Assert.IsType<TestProject>(RhinoCode.ProjectServers.CreateProject(new Uri(path)));
    Assert.Same(TestProjectServer.Instance, project.Server);
    Assert.Equal("Demo", project.Identity.Name);
    Assert.Equal(new ProjectVersion(1, 2, 3), project.Identity.Version);
    Assert.Equal("someone@example.com", project.Identity.Publisher.Email);
    Assert.Equal(new Uri(path), project.Storage.Uri);
    // A freshly loaded project counts as current; any identity change expires it until Store
    // rewrites the file.
    Assert.Equal(StorageStatus.Current, project.StoredStatus);

    project.Identity.Name = "Renamed";
    Assert.Equal(StorageStatus.Expired, project.StoredStatus);
    project.Store();
    Assert.Contains("name=Renamed", File.ReadAllText(path));
    Assert.Equal(StorageStatus.Current, project.StoredStatus);

    // Stage writes a separate copy under RhinoCode.Stage.Directory. Edits made afterwards expire
    // the stage without touching that copy, so the restored project reads "Renamed", not
    // "Unsaved".
    project.Stage();
    Assert.Equal(StageStatus.Current, project.StoredStageStatus);
    Assert.StartsWith(RhinoCode.Stage.Directory, project.StageStorage.Uri.LocalPath);
    project.Identity.Name = "Unsaved";
    Assert.Equal(StageStatus.Expired, project.StoredStageStatus);

    var restored = new TestProject(TestProjectServer.Instance);
    restored.UnStage(project.StageStorage.Uri);
    Assert.Equal("Renamed", restored.Identity.Name);
    Assert.Equal(project.Id, restored.Id);
  }

  [Fact]
  public void ProjectFileThatNoServerReadsGivesNoProject()
  {
    // No registered filter matches ".otherproj".
    var path = WriteProject("demo.otherproj");

    Assert.False(RhinoCode.ProjectServers.HasServerFor(new Uri(path)));
    Assert.Null(RhinoCode.ProjectServers.CreateProject(new Uri(path)));
  }

  [Fact]
  public void ReadOnlyProjectStorageIsNotWritten()
  {
    var locked = WriteProject("demo.lockedproj");
    var project = RhinoCode.ProjectServers.CreateProject(new Uri(locked));
    Assert.Equal("Demo", project.Identity.Name);
    // Store is called through IStorable; the extension lock refuses it before anything is written.
    Assert.Throws<ProjectReadOnlyStorageException>(() => ((IStorable)project).Store());

    var path = WriteProject("readonly.testproj");
    // Here the lock comes from the file system rather than the server: the storage reports
    // IsReadOnly and Store throws the plain ReadOnlyStorageException.
    File.SetAttributes(path, FileAttributes.ReadOnly);
    try
    {
      var storage = RhinoCode.StorageSites.CreateStorage(new Uri(path));
      Assert.True(storage.IsReadOnly);
      var readOnly = RhinoCode.ProjectServers.CreateProject(storage);
      Assert.Throws<ReadOnlyStorageException>(() => ((IStorable)readOnly).Store());
    }
    finally
    {
      // The attribute is cleared so the recursive Directory.Delete in Dispose can remove the file.
      File.SetAttributes(path, FileAttributes.Normal);
    }
    // The refused Store left the locked file with its original name.
    Assert.Contains("name=Demo", File.ReadAllText(locked));
  }

  [Fact]
  public void ProjectVersionParsesAndNumbersBuilds()
  {
    // A leading 'v' is accepted and the text after '-' becomes PreRelease. With no explicit build,
    // the build number is the day count since 2000-01-01; the ±1 range allows for rounding and a
    // run crossing midnight.
    var version = new ProjectVersion("v0.3.1-beta");
    Assert.Equal((0, 3, 1, "beta"), (version.Major, version.Minor, version.Patch, version.PreRelease));
    Assert.Equal(1, version.BuildVersion.Patch);
    var days = (int)Math.Round((DateTime.Now - new DateTime(2000, 1, 1)).TotalDays);
    Assert.InRange(version.BuildVersion.Build, days - 1, days + 1);
    Assert.Equal(new Version(0, 3, 1, version.BuildVersion.Build), version.ToVersion());

    // "+8" supplies the build number directly, giving 2.4.6.8.
    var exact = new ProjectVersion("2.4.6+8");
    Assert.Equal(new Version(2, 4, 6, 8), exact.ToVersion());

    // Next(3) gives 3.0 with a patch in 1..43200, and WithPatch with the same patch and build
    // rebuilds an equal version.
    var next = ProjectVersion.Next(3);
    Assert.Equal((3, 0), (next.Major, next.Minor));
    Assert.InRange(next.Patch, 1, 43200);
    Assert.Equal(next.ToVersion(), ProjectVersion.Next(3).WithPatch((uint)next.Patch, (uint)next.Build).ToVersion());

    // A zero patch given as an unsigned value is refused.
    Assert.Throws<ArgumentException>(() => new ProjectVersion(1, 2, 0u));
  }

  [Fact]
  public void IdentitiesAndBuildTargetsMatch()
  {
    // Email and name compare case-insensitively, but a different name makes publishers unequal.
    var publisher = new PublisherIdentity("Someone@Example.com", "Some One");
    Assert.True(publisher.IsValid);
    Assert.Equal(publisher, new PublisherIdentity("someone@example.com", "some one"));
    Assert.NotEqual(publisher, new PublisherIdentity("someone@example.com", "other"));

    var identity = new ProjectIdentity("Demo", new ProjectVersion(1, 2)) { Publisher = publisher };
    Assert.Equal(identity, new ProjectIdentity(identity));
    Assert.NotEqual(identity, new ProjectIdentity("Demo", new ProjectVersion(1, 3)) { Publisher = publisher });

    // Host names match case-insensitively, and a major-only spec of 8 accepts 8.1.2 but not 7.9;
    // HostSpec.Any accepts any host.
    var target = new ProjectBuildTarget("TestHost", new HostVersionSpec(8));
    Assert.True(target.Host.Matches(new PlatformHost("testhost", new HostVersion(8, 1, 2))));
    Assert.False(target.Host.Matches(new PlatformHost("TestHost", new HostVersion(7, 9))));
    Assert.False(target.Host.Matches(new PlatformHost("OtherHost", new HostVersion(8, 1))));
    Assert.True(HostSpec.Any.Matches(new PlatformHost("OtherHost")));

    // A round trip through a dictionary archive keeps both equality and Title.
    var archive = new Dictionary<string, object>();
    DataSerializerAttribute.Write(Archive.Writer(archive), target);
    var read = DataSerializerAttribute.Read<ProjectBuildTarget>(Archive.Reader(archive), typeof(ProjectBuildTarget));
    Assert.Equal(target, read);
    Assert.Equal(target.Title, read.Title);
  }
}

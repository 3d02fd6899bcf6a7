/*
 * Reads scripts over HTTP from a local HttpListener through the runtime's console HTTP storage
 * site. The constructor starts the listener on a free loopback port, serves requests on a
 * background loop and points the web probe setting at it, so the connectivity check and every
 * script URI go to this server. Dispose clears the setting and closes the listener, which ends the
 * loop.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Storage.Remote;
using Xunit;

namespace Rhino.Runtime.Code.Tests.Storage;

[Collection("host")]
public sealed class StorageHttpTests : IDisposable
{
  const string ProbeSetting = "RHINOCODE_WEB_PROBE_URL";

  readonly HttpListener _server = new HttpListener();
  readonly string _base;

  public StorageHttpTests()
  {
    Host.Start();
    // xUnit builds a new instance for each test, but the site registry is shared, so the site is
    // registered only once.
    if (!RhinoCode.StorageSites.OfType<ConsoleHttpStorageSite>().Any())
      RhinoCode.StorageSites.Register(new ConsoleHttpStorageSite(new Platform.Host("rhinocode-storage-tests")));

    var port = FreePort();
    _base = $"http://127.0.0.1:{port}/";
    _server.Prefixes.Add(_base);
    _server.Start();
    _ = Task.Run(Serve);
    Environment.SetEnvironmentVariable(ProbeSetting, _base);
  }

  public void Dispose()
  {
    Environment.SetEnvironmentVariable(ProbeSetting, null);
    _server.Close();
  }

  static int FreePort()
  {
    // Binding to port 0 lets the system pick a free port, which is read back and released for the
    // listener.
    var listener = new TcpListener(IPAddress.Loopback, 0);
    listener.Start();
    var port = ((IPEndPoint)listener.LocalEndpoint).Port;
    listener.Stop();
    return port;
  }

  // the probe address answers 200, a script at /scripts/, anything else 404
  async Task Serve()
  {
    while (_server.IsListening)
    {
      HttpListenerContext context;
      // Closing the listener makes the pending wait throw, which ends the loop.
      try { context = await _server.GetContextAsync(); }
      catch { return; }

      var path = context.Request.Url.AbsolutePath;
      // "/" is the probe and answers "ok"; any path under /scripts/ answers the same script text;
      // anything else answers "not found", which also sets status 404.
      var body = path == "/" ? "ok" : path.StartsWith("/scripts/") ? "hello over http" : "not found";
      context.Response.StatusCode = body == "not found" ? 404 : 200;
      var bytes = Encoding.UTF8.GetBytes(body);
      context.Response.OutputStream.Write(bytes, 0, bytes.Length);
      context.Response.Close();
    }
  }

  /// <summary>
  /// A new guid segment makes each URI distinct, while the server still answers every one with the
  /// same text.
  /// </summary>
  Uri Script(string name) => new Uri(_base + "scripts/" + Guid.NewGuid().ToString("N") + "/" + name);

  // a script read over http from a loopback server through the registered http site
  [Fact]
  public void ScriptIsReadOverHttp()
  {
    var uri = Script("hello.txt");

    Assert.True(RhinoCode.IsWebConnected());
    var code = RhinoCode.CreateCode(uri);

    Assert.Equal("hello over http", (string)code.Text);
    Assert.IsType<HttpStorage>(code.Storage);
    Assert.True(code.Storage.IsReadOnly);
    Assert.True(RhinoCode.StorageSites.Exists(uri));
  }

  [Fact]
  public void ReadOnlyHttpStorageAndSiteRefuseWrites()
  {
    var uri = Script("hello.txt");
    var code = RhinoCode.CreateCode(uri);
    var site = RhinoCode.StorageSites.OfUri(uri).First();

    Assert.Throws<ReadOnlyStorageException>(() => code.Store());
    // Storing straight through the storage wraps the read-only error in a StorageException.
    var e = Assert.Throws<StorageException>(() => code.Storage.Store(new StorageCharData("changed")));
    Assert.IsType<ReadOnlyStorageException>(e.InnerException);
    Assert.False(site.Move(uri, Script("moved.txt")));
    Assert.False(site.Delete(uri));
    Assert.Equal("hello over http", (string)RhinoCode.CreateCode(uri).Text);
  }

  [Fact]
  public void HttpErrorStatusIsNoScript()
  {
    // The path lies outside /scripts/, so the server answers 404, and the site reports that no
    // script exists.
    var missing = new Uri(_base + "missing/" + Guid.NewGuid().ToString("N") + ".txt");

    Assert.False(RhinoCode.StorageSites.Exists(missing));
    Assert.False(missing.GetStorage().TryLoad(out _));
    Assert.False(RhinoCode.TryCreateCode(missing, out _));
  }
}

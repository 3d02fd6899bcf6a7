using Rhino.Runtime.Code;
using Xunit;

namespace Rhino.Runtime.Code.Tests;

// The host's part, done once for every test: a runtime folder of its own and the built-in languages.
public sealed class Host
{
  public static string Directory { get; }

  static Host()
  {
    Directory = Path.Combine(Path.GetTempPath(), "rhinocode-tests-" + Environment.ProcessId);
    RhinoCode.SetDirectory(Directory);
    RhinoCode.Languages.RegisterPlainText();
    RhinoCode.Languages.RegisterJson();
    RhinoCode.Languages.RegisterYaml();
    RhinoCode.Languages.RegisterGitDotFile();
  }

  public static void Start() { }
}

[CollectionDefinition("host", DisableParallelization = true)]
public sealed class HostCollection { }

/*
 * Builds the text of a C# source file that declares assembly-level attributes. The constructor
 * seeds standard using directives and attributes for COM visibility, GUID, title, the three
 * version attributes and the target framework. AppendUsing and Append add further lines, and
 * GetCompileSource joins the usings ahead of the attributes into one CompileSource. The two are
 * kept in separate builders because C# requires using directives before attributes, whatever order
 * callers add them in.
 */
using System;
using System.Text;

namespace Rhino.Runtime.Code.Execution.Roslyn
{
  public class CSharpAssemblyInfoBuilder
  {
    private readonly StringBuilder _usings;
    private readonly StringBuilder _statements;

    public Guid Id { get; }

    public string Title { get; }
    public Version Version { get; }

    /// <summary>
    /// Gives each builder a fresh random assembly GUID.
    /// </summary>
    public CSharpAssemblyInfoBuilder(string title, Version version)
     : this(Guid.NewGuid(), title, version)
    { }

    public CSharpAssemblyInfoBuilder(Guid id, string title, Version version)
    {
      Id = id;
      Title = title;
      Version = version;

      // using statements:
      _usings = new StringBuilder();
      _usings.AppendLine("using System;");
      _usings.AppendLine("using System.Reflection;");
      _usings.AppendLine("using System.Runtime.Versioning;");
      _usings.AppendLine("using System.Runtime.InteropServices;");

      // attribute statements:
      _statements = new StringBuilder();
      _statements.AppendLine("[assembly: ComVisible(false)]");
      // From here the attributes are appended without line breaks, so they all end up on one line;
      // C# allows several attribute sections on a line.
      _statements.Append($"[assembly: Guid(\"{Id}\")]");
      _statements.Append("[assembly: AssemblyTitle(\"" + Title + "\")]");
      var versionText = Version.ToString();
      _statements.Append("[assembly: AssemblyVersion(\"" + versionText + "\")]");
      _statements.Append("[assembly: AssemblyFileVersion(\"" + versionText + "\")]");
      _statements.Append("[assembly: AssemblyInformationalVersion(\"" + versionText + "\")]");
      _statements.Append("[assembly: TargetFramework(\"");
      // For .NET Core the moniker comes from the running runtime's major version, so major 8 gives
      // .NETCoreApp,Version=v8.0 and the display name .NET 8.0.
      if (RhinoCode.TargetRuntime == TargetRuntime.NETCoreApp)
      {
        int majorVersion = System.Environment.Version.Major;
        _statements.Append($".NETCoreApp,Version=v{majorVersion}.0");
        _statements.Append("\", FrameworkDisplayName = \"");
        _statements.Append($".NET {majorVersion}.0");
      }
      else
      {
        _statements.Append(@".NETFramework,Version=v4.8");
        _statements.Append("\", FrameworkDisplayName = \"");
        _statements.Append(@".NET Framework 4.8");
      }
      // Closes the TargetFramework string and attribute and ends the line, so later Append calls
      // start on a new line.
      _statements.AppendLine(@""")]");
    }

    public void AppendUsing(string usingStatement)
    {
      _usings.AppendLine(usingStatement);
    }

    public void Append(string statement)
    {
      _statements.AppendLine(statement);
    }

    public CompileSource GetCompileSource()
    {
      StringBuilder sb = new StringBuilder();
      sb.Append(_usings);
      sb.Append(_statements);
      return new CompileSource(sb.ToString());
    }
  }
}

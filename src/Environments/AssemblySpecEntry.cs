namespace Rhino.Runtime.Code.Environments;

/// <summary>
/// Assembly package spec with line number and original spec text
/// </summary>
public class AssemblySpecEntry : PackageSpecEntry
{
  public AssemblySpecEntry(int lineNumber, string id, PackageVersion? version, string path, string specText) 
    : base(lineNumber, new AssemblyPathSpec(id, version, path), specText)
  { }

  public AssemblySpecEntry(int lineNumber, string spec, string specText)
    : base(lineNumber, AssemblyPathSpec.FromPath(spec), specText)
  { }
}

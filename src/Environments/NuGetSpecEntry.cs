/*
 * Ties a NuGet package spec to the source line and text it came from, parsing a plain string
 * through NuGetPackageSpec.
 */
namespace Rhino.Runtime.Code.Environments
{
  public sealed class NuGetSpecEntry : PackageSpecEntry
  {
    public NuGetSpecEntry(int lineNumber, string spec, string specText) : this(lineNumber, new NuGetPackageSpec(spec), specText) { }
    public NuGetSpecEntry(int lineNumber, NuGetPackageSpec nugetSpec, string specText) : base(lineNumber, nugetSpec, specText) { }
  }

}

/*
 * Extends PackageSpec with a concrete NuGet identity derived from the version text, and formats
 * the spec back to text for messages.
 */
namespace Rhino.Runtime.Code.Environments;


using NuGet.Packaging;
using NuGet.Packaging.Core;
using NuGet.Versioning;

public sealed class NuGetPackageSpec : PackageSpec
{
  public PackageIdentity NuGetPackageId { get; private set; }

  public NuGetPackageSpec(string spec)
   : base(spec)
  {
    SetNuGetIdentity();
  }

  public NuGetPackageSpec(string id, PackageVersionSpec version)
    : base(id, version)
  {
    SetNuGetIdentity();
  }

  public NuGetPackageSpec(PackageSpec pkgSpec)
    : base(pkgSpec)
  {
    SetNuGetIdentity();
  }

  /// <summary>
  /// An exact version prints as "Id, Version"; other rules put the rule's text between the id and
  /// the version.
  /// </summary>
  public override string ToString()
  {
    if (Version == PackageVersionSpec.Any)
      return Id;

    if (CompareRule == VersionCompareRule.Exact)
      return $"{Id}, {Version}";

    return $"{Id}{GetCompareRuleString(CompareRule)}{Version}";
  }

  private void SetNuGetIdentity()
  {
    // Wildcards are removed before parsing, so 1.2.* becomes 1.2, and a version that is only *
    // becomes version 0.
    var verStr = Version.ToString().Replace(".*", string.Empty).Replace("*", string.Empty);

    if (string.IsNullOrWhiteSpace(verStr))
    {
      NuGetPackageId = new PackageIdentity(Id, new NuGetVersion("0"));
    }
    else
    {
      NuGetPackageId = new PackageIdentity(Id, new NuGetVersion(verStr));
    }
  }
}

namespace Rhino.Runtime.Code.Environments;

using System.Collections.Generic;
using System.Text.RegularExpressions;

public class PythonPackageSpec : PackageSpec
{
  private static readonly Regex s_idNorm = new Regex(@"[-_.]+");
  private static readonly Regex s_dependencyNorm = new Regex(@"\[.*\]");

  /// <summary>
  /// Gets a normalized identifier made from the regular identifier.
  /// </summary>
  public string NormId { get; }

  /// <summary>
  /// Qeueries all the supplied package specifications.
  /// </summary>
  /// <param name="text">The text that was queried, can contain multiple package definitions.</param>
  /// <returns>The matching <see cref="PackageSpec"/> instances.</returns>
  public static IEnumerable<PythonPackageSpec> QueryPackageSpecs(string text)
  {
    HashSet<PythonPackageSpec> packageSpecs = new HashSet<PythonPackageSpec>();
    if (!string.IsNullOrWhiteSpace(text))
    {
      // Mode 1 - # r "PackageSpec1,PackageSpec2" - Comma separated specs
      string[] packageDefs = text.Split(',');
      foreach (string packageDef in packageDefs)
        if (TryCreateFromSpec(packageDef, out PythonPackageSpec packageSpec))
          packageSpecs.Add(packageSpec);
    }
    return packageSpecs;
  }

  public static bool TryCreateFromSpec(string spec, out PythonPackageSpec packageSpec)
  {
    packageSpec = null;
    bool verbose = false;
    string occurrence = spec.Trim();
    if (occurrence.EndsWith("/v"))
    {
      occurrence = occurrence.Replace("/v", string.Empty);
      verbose = true;
    }

    if (string.IsNullOrWhiteSpace(occurrence))
      return false;

    // PythonPackageSpec.TryCreate will not parse Wheels. PythonPackageSpec is only to be used for
    // locating packages on PyPI.
    if (!string.IsNullOrWhiteSpace(occurrence))
    {
      packageSpec = new PythonPackageSpec(occurrence) { Verbose = verbose };
      return true;
    }
    return false;
  }

  public PythonPackageSpec(string spec)
    : base(spec)
  {
    NormId = GetNormId(Id);
  }

  public PythonPackageSpec(string id, PackageVersionSpec version)
    : base(id, version)
  {
    NormId = GetNormId(Id);
  }

  public PythonPackageSpec(PackageSpec spec)
    : base(spec)
  {
    NormId = GetNormId(Id);
  }

  public override bool Matches(IPackage package)
  {
    if (package is null)
      return false;

    return NormId.Equals(GetNormId(package.Id), System.StringComparison.InvariantCultureIgnoreCase) && Matches(package.Version);
  }

  public override bool Matches(PackageSpec other)
  {
    if (other is null)
      return false;
    if (other is PythonPackageSpec py)
      return NormId.Equals(py.NormId, System.StringComparison.InvariantCultureIgnoreCase) && Matches(py.Version);
    return NormId.Equals(GetNormId(other.Id), System.StringComparison.InvariantCultureIgnoreCase) && Matches(other.Version);
  }

  protected static string GetNormId(string id)
  {
    // See https://www.python.org/dev/peps/pep-0503/#normalized-names
    // See https://packaging.python.org/specifications/core-metadata/#name
    id = s_idNorm.Replace(id, "-");
    id = s_dependencyNorm.Replace(id, string.Empty);
    return id;
  }
}

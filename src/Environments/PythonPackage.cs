namespace Rhino.Runtime.Code.Environments;

using System;
using System.Collections.Generic;

/// <summary>
/// Describes a package.
/// </summary>
public class PythonPackage : Package
{
  public static IEnumerable<PythonPackage> FromRequirements(string requirements)
  {
    List<PythonPackage> packages = new List<PythonPackage>();
    foreach (string requirement in requirements.Split())
    {
      string[] terms = requirement.Split(new string[] { "==" }, StringSplitOptions.RemoveEmptyEntries);
      if (terms.Length == 2)
        packages.Add(new PythonPackage(terms[0], new PackageVersion(new PackageVersionSpec(terms[1]))));
    }
    return packages;
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="PythonPackage"/> class.
  /// </summary>
  /// <param name="id">The package identifier.</param>
  /// <param name="version">The package version.</param>
  public PythonPackage(string id, PackageVersion version) :
    base(id, version) { }
}

/*
 * Recognizes requirement comment lines and turns each into a single entry holding every
 * comma-separated Python spec on it; the constructors rebuild the line text in the "#
 * requirements:" form from the specs.
 */
namespace Rhino.Runtime.Code.Environments;

using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// Represents a package specification with a valid text occurrence
/// comment.
/// </summary>
public class PythonPackageSpecEntry : PackageSpecEntry
{
  /// <summary>
  /// Needs '#' at line start, optional spaces, "requirements" or "r", a colon and one space; e.g.
  /// "# r: numpy, scipy" captures "numpy, scipy".
  /// </summary>
  static readonly Regex s_requirementsParser = new Regex(@"^#\s*(requirements|r): (?<requirements>.+)");

  public static bool TryParsePackageSpec(int lineNumber, string line, out IEnumerable<PackageSpecEntry> packageSpecs)
  {
    packageSpecs = null;
    Match match = s_requirementsParser.Match(line);
    if (match.Success)
    {
      // A hash set drops specs that compare equal, so a name repeated on one line is kept once.
      HashSet<PythonPackageSpec> requirements = new HashSet<PythonPackageSpec>();

      // Mode 2 - # requirements: PackageSpec1, PackageSpec2
      string[] packageDefs = match.Groups["requirements"].Value.Split(',');
      foreach (string packageDef in packageDefs)
        if (PythonPackageSpec.TryCreateFromSpec(packageDef, out PythonPackageSpec packageSpec))
          requirements.Add(packageSpec);

      // Even when every term is blank and the set ends up empty, a matching line still yields one
      // entry and returns true.
      packageSpecs = new PackageSpecEntry[] { new PythonPackageSpecEntry(lineNumber, requirements) };
      return true;
    }

    return false;
  }

  public PythonPackageSpecEntry(int lineNumber, string spec)
    : base(lineNumber, spec, $"# requirements: {spec}") { }

  public PythonPackageSpecEntry(int lineNumber, PackageSpec spec)
    : base(lineNumber, spec, $"# requirements: {spec}") { }

  /// <summary>
  /// Joins the specs with ", ", so a set parsed from one line is written back as one line.
  /// </summary>
  public PythonPackageSpecEntry(int lineNumber, IEnumerable<PackageSpec> specs)
    : base(lineNumber, specs, $"# requirements: {string.Join(", ", specs)}") { }
}

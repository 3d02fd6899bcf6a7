/*
 * Python flavor of the text-based package specifier. Parsing tries requirement comment lines
 * before the base formats, writing groups every Python spec into one requirements entry ahead of
 * the other specs, and the search for where specs belong skips the leading comment and docstring
 * header.
 */
namespace Rhino.Runtime.Code.Environments;

using Rhino.Runtime.Code.Text;

using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

/// <summary>
/// Package specification resolver.
/// </summary>
public class PythonPackageSpeciferByText : PackageSpecifierByText
{
  static readonly Regex s_commentBlockMatcher = new Regex("(\"\"\"|''')");
  static readonly Regex s_skipLineMatcher = new Regex("^\\s*#.*");
  const string ASSM_PKG_REF_FORMAT = "# r \"{0}\"";
  const string NUGET_PKG_REF_FORMAT = "# r nuget \"{0}\"";

  /// <summary>
  /// Python requirement lines take priority; only lines they reject fall back to the base parser's
  /// formats.
  /// </summary>
  protected override bool TryParsePackageSpec(int lineNumber, string line, out IEnumerable<PackageSpecEntry> packageSpecs)
  {
    if (PythonPackageSpecEntry.TryParsePackageSpec(lineNumber, line, out packageSpecs))
      return true;
    return base.TryParsePackageSpec(lineNumber, line, out packageSpecs);
  }

  /// <summary>
  /// Python specs are collected into one combined entry emitted first; every other spec gets its
  /// own entry in the form chosen in the loop below.
  /// </summary>
  protected override IEnumerable<PackageSpecEntry> GetPackageSpecEntries(int lineNumber, IEnumerable<PackageSpec> packageSpecs)
  {

    HashSet<PackageSpec> specs = new HashSet<PackageSpec>();
    HashSet<PythonPackageSpec> pythonSpecs = new HashSet<PythonPackageSpec>();
    foreach (PackageSpec spec in packageSpecs)
    {
      if (spec is PythonPackageSpec pythonSpec)
        pythonSpecs.Add(pythonSpec);
      else
        specs.Add(spec);
    }

    if (pythonSpecs.Any())
      yield return new PythonPackageSpecEntry(lineNumber, pythonSpecs);

    foreach (PackageSpec spec in specs)
    {
      // Path specs become a "# r" line with their location, non-path specs whose version equals
      // Any become a NuGet reference line, and the rest use the base formatting.
      if (spec is PackagePathSpec pathSpec)
        yield return new PackageSpecEntry(lineNumber, pathSpec.Id, pathSpec.Version, string.Format(ASSM_PKG_REF_FORMAT, pathSpec.Location));
      else if (spec.Version == PackageVersionSpec.Any)
        yield return new NuGetSpecEntry(lineNumber, new NuGetPackageSpec(spec), string.Format(NUGET_PKG_REF_FORMAT, spec.Id));
      else
        yield return GetPackageSpecEntry(lineNumber, spec);
    }
  }

  /// <summary>
  /// Walks lines from the top and returns the first line that is neither a '#' comment nor inside
  /// or on a triple-quote docstring; empty text returns the start position.
  /// </summary>
  protected override TextPosition FindPackageSpecStartingLine(ICode code)
  {
    string text = code.Text;
    int openComments = 0;
    int pos = TextPosition.Start.LineNumber;
    if (!string.IsNullOrWhiteSpace(text))
    {
      foreach (string line in text.ToLinesLazy(true, false))
      {
        // Once m_maxlines lines are passed the search gives up and returns the start of the text.
        if (pos >= m_maxlines)
          return TextPosition.Start;
        
        int occurrences = s_commentBlockMatcher.Matches(line).Count;
        openComments += occurrences;
        // An odd running count means a docstring is still open; e.g. a line with one """ makes the
        // count 1, and later lines are skipped until the closing marker makes it 2.
        if (occurrences > 0 || openComments % 2 != 0)
          pos++;
        else if (s_skipLineMatcher.IsMatch(line))
          pos++;
        else
          return new TextPosition(pos);
      }
    }
    
    // Package specs were not found
    return new TextPosition(pos);
  }
}

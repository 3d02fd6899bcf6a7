/*
 * Scans the leading lines of code text for package references and turns each into a spec entry
 * tagged with its line. Parse walks the lines up to the line limit and hands each one to
 * TryParsePackageSpec. That method tries the NuGet form first, then the legacy NuGet form, then a
 * plain assembly path. The static query methods parse one loose string. GetPackageSpecEntries goes
 * the other way: it builds entries for given specs and places them at the first line after the
 * leading comment block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Rhino.Runtime.Code.Text;

namespace Rhino.Runtime.Code.Environments;

/// <summary>
/// Code specifier provider that looks for package spec in code by text pattern
/// </summary>
public class PackageSpecifierByText : CodeSpecifierByText<PackageSpecifierResult>, ICodePackageSpecifier
{
  /// <summary>
  /// SpecText templates: every parsed entry stores its text rewritten to the # form, whichever
  /// prefix the source line used.
  /// </summary>
  private const string NUGET_PKG_REF_FORMAT = "#r \"nuget: {0}\"";

  private const string ASSM_PKG_REF_FORMAT = "#r \"{0}\"";


  /// <summary>
  /// Accepts a # or // prefix. For example, #r "nuget: Foo, 1.2.0" gives pkg Foo, compare comma and
  /// ver 1.2.0. The lazy pkg group and the optional compare group let a bare name match too.
  /// Two-character operators come before &lt; and &gt; in the alternation, so &gt;= is not split.
  /// </summary>
  private static readonly Regex s_nugetPackageRefParser = new("^(?:#|\\/\\/)\\s*r\\s*\\\"nuget:\\s*(?<pkg>.+?)(?:\\s*(?<compare>,|==|<=|>=|<|>)\\s*(?<ver>.+))?\\\"$");

  /// <summary>
  /// Unanchored and requires an operator, so a bare name such as Foo fails here.
  /// </summary>
  private static readonly Regex s_nugetPackageSpecParser = new("(?<pkg>.+?)\\s*(?<compare>,|==|<=|>=|<|>)\\s*(?<ver>.+)");

  private static readonly Regex s_nugetLegacyPackageRefParser = new("^(\\/\\/|#)\\s*r nuget \"(?<ref>.+)\"$");

  /// <summary>
  /// Matches a # or // line with at least one more character, so a blank line or a lone # ends the
  /// leading block.
  /// </summary>
  private static readonly Regex s_skipLineMatcher = new("^(\\/\\/|#).+");

  private static readonly Regex s_assemblyParser = new("^(\\/\\/|#)\\s*r \"(?<ref>.+)\"$");


  /// <summary>
  /// Query for any PackageSpec without checking to see if it's resolvable
  /// </summary>
  /// <param name="text"></param>
  /// <returns></returns>
  public static IEnumerable<NuGetPackageSpec> QueryNuGetSpecs(string text)
  {
    // Yields exactly one spec for non-blank text and none otherwise. It tries the full reference,
    // then a bare name-operator-version, then the legacy form, and finally takes the whole text as
    // is.
    if (!string.IsNullOrWhiteSpace(text))
    {
      var packageSpecMatch = s_nugetPackageRefParser.Match(text);
      if (packageSpecMatch is not null && packageSpecMatch.Success)
      {
        yield return new(GetNuGetSpec(packageSpecMatch));
      }
      else
      {
        packageSpecMatch = s_nugetPackageSpecParser.Match(text);
        if (packageSpecMatch is not null && packageSpecMatch.Success)
        {
          yield return new(GetNuGetSpec(packageSpecMatch));
        }
        else
        {
          var legacyPackageSpecMatch = s_nugetLegacyPackageRefParser.Match(text);
          if (legacyPackageSpecMatch is not null && legacyPackageSpecMatch.Success)
          {
            yield return new(legacyPackageSpecMatch.Groups["ref"].Value);
          }
          else
          {
            yield return new(text);
          }
        }
      }
    }
  }


  /// <summary>
  /// Query for any path used
  /// </summary>
  /// <param name="text"></param>
  /// <returns></returns>
  public static IEnumerable<PackagePathSpec> QueryAssemblyPathSpecs(string text)
  {
    if (string.IsNullOrWhiteSpace(text))
      yield break;

    // Yields one spec only when AssemblyPathSpec.IsAssemblyFile accepts the text.
    if (AssemblyPathSpec.IsAssemblyFile(text))
      yield return AssemblyPathSpec.FromPath(text);
  }


  public PackageSpecifierByText() : base(PackageSpecifierResult.Empty)
  { }

  public PackageSpecifierByText(int maxLines) : base(PackageSpecifierResult.Empty, maxLines)
  { }

  protected override PackageSpecifierResult Parse(ICode code)
  {
    var codetext = code.Text;
    var packages = new HashSet<PackageSpecEntry>();

    if (!string.IsNullOrWhiteSpace(codetext))
    {
      var lineNumber = TextPosition.Start.LineNumber;
      foreach (var line in codetext.ToLinesLazy())
      {
        // Lines at or past m_maxlines are never read. The count starts at
        // TextPosition.Start.LineNumber, so the limit and the stored line numbers share one
        // numbering.
        if (lineNumber >= m_maxlines)
          break;

        if (TryParsePackageSpec(lineNumber, line, out var spec))
        {
          // Entries from all lines merge into one hash set, so equal entries are kept only once.
          packages.UnionWith(spec);
        }

        lineNumber++;
      }
    }

    return new PackageSpecifierResult(code, packages);
  }

  protected virtual bool TryParsePackageSpec(int lineNumber, string line, out IEnumerable<PackageSpecEntry> packageSpecs)
  {
    var packageSpecEntries = new HashSet<PackageSpecEntry>();

    // Order matters here. A NuGet reference line also fits the assembly pattern, which would
    // capture nuget: plus the spec as a path, so the NuGet patterns are tried first.
    var pkgMatch = s_nugetPackageRefParser.Match(line);
    if (pkgMatch is not null && pkgMatch.Success)
    {
      var nugetSpec = GetNuGetSpec(pkgMatch);
      packageSpecEntries.Add(new NuGetSpecEntry(lineNumber, nugetSpec, string.Format(NUGET_PKG_REF_FORMAT, nugetSpec)));
    }
    else
    {
      var legacyPkgMatch = s_nugetLegacyPackageRefParser.Match(line);
      if (legacyPkgMatch is not null && legacyPkgMatch.Success)
      {
        var legacyNugetSpec = legacyPkgMatch.Groups["ref"].Value;
        packageSpecEntries.Add(new NuGetSpecEntry(lineNumber, legacyNugetSpec, string.Format(NUGET_PKG_REF_FORMAT, legacyNugetSpec)));
      }
      else
      {
        var assmMatch = s_assemblyParser.Match(line);
        if (assmMatch is not null && assmMatch.Success)
        {
          var assmSpec = assmMatch.Groups["ref"].Value;
          packageSpecEntries.Add(new AssemblySpecEntry(lineNumber, assmSpec, string.Format(ASSM_PKG_REF_FORMAT, assmSpec)));
        }
      }
    }

    if (packageSpecEntries.Any())
    {
      packageSpecs = packageSpecEntries;
      return true;
    }

    packageSpecs = null;
    return false;
  }

  /// <summary>
  /// Rebuilds the spec by concatenation. With no operator only the name is kept; a comma becomes
  /// the exact-match rule string; any other operator is kept as written. The version follows only
  /// when it is not blank, so Foo &gt;= 2.0 gives Foo&gt;=2.0.
  /// </summary>
  private static string GetNuGetSpec(Match match)
  {
    var pkg = match.Groups["pkg"].Value;
    var compare = match.Groups["compare"].Value;
    var ver = match.Groups["ver"].Value;

    var sb = pkg;
    if (!string.IsNullOrWhiteSpace(compare))
    {
      if (compare == ",")
        sb += PackageSpec.GetCompareRuleString(PackageSpec.VersionCompareRule.Exact);
      else
        sb += compare;

      if (!string.IsNullOrWhiteSpace(ver))
        sb += ver;
    }

    return sb;
  }

  public virtual IEnumerable<PackageSpecEntry> GetPackageSpecEntries(ICode code, IEnumerable<PackageSpec> packageSpecs)
  {
    // Every returned entry shares one line: the first line after the leading comment and directive
    // block.
    var position = FindPackageSpecStartingLine(code);

    return GetPackageSpecEntries(position.LineNumber, packageSpecs);
  }

  protected virtual IEnumerable<PackageSpecEntry> GetPackageSpecEntries(int lineNumber, IEnumerable<PackageSpec> packageSpecs)
  {
    foreach (var spec in packageSpecs)
    {
      yield return GetPackageSpecEntry(lineNumber, spec);
    }
  }

  protected virtual PackageSpecEntry GetPackageSpecEntry(int lineNumber, PackageSpec packageSpec)
  {
    // Path specs become plain entries whose text points at the spec's Location; every other spec
    // is wrapped as a NuGet spec.
    if (packageSpec is PackagePathSpec assmSpec)
    {
      return new PackageSpecEntry(lineNumber, assmSpec.Id, assmSpec.Version!, string.Format(ASSM_PKG_REF_FORMAT, assmSpec.Location));
    }
    return new NuGetSpecEntry(lineNumber, new NuGetPackageSpec(packageSpec), string.Format(NUGET_PKG_REF_FORMAT, packageSpec.ToString()));
  }

  /// <summary>
  /// Counts the leading lines that match the skip pattern and returns the first one that does not.
  /// If the line limit is reached while every line still matched, it returns TextPosition.Start
  /// instead. Blank text also gives a position on the start line.
  /// </summary>
  protected virtual TextPosition FindPackageSpecStartingLine(ICode code)
  {
    var text = code.Text;

    var lineNumber = TextPosition.Start.LineNumber;

    if (!string.IsNullOrWhiteSpace(text))
    {
      foreach (var line in text.ToLinesLazy())
      {
        if (lineNumber >= m_maxlines)
          return TextPosition.Start;

        if (s_skipLineMatcher.IsMatch(line))
        {
          lineNumber++;
        }
        else
        {
          break;
        }
      }
    }

    return new TextPosition(lineNumber);
  }
}

/// <summary>
/// Environment client result of package spec or idle result
/// </summary>
public sealed class PackageSpecifierResult : CodeSpecifierResult
{
  /// <summary>
  /// Shared empty result whose Packages is the empty set from the property initializer.
  /// </summary>
  public static PackageSpecifierResult Empty { get; } = new();

  public PackageSpecEntrySet Packages { get; } = new(Array.Empty<PackageSpecEntry>());

  private PackageSpecifierResult() : base(false)
  { }

  /// <summary>
  /// Wraps the entries in a PackageSpecEntrySet, which removes duplicates and gives the result its
  /// signature.
  /// </summary>
  public PackageSpecifierResult(ICode code, IEnumerable<PackageSpecEntry> packageSpecs) : base(false, code)
  {
    Packages = new PackageSpecEntrySet(packageSpecs);
  }
}

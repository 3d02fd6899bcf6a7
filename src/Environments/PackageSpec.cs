/*
 * Models a package requirement: an id, a version spec and a comparison rule, read from and written
 * back to text such as "name>=1.0". Parsing splits the text on the first rule operator found,
 * tested in a fixed order. Comparison orders by id ignoring case, then version, then rule;
 * equality, hashing and the operators all go through that comparison. Matching a package or spec
 * checks the id ignoring case, then hands the version test to the version spec with this spec's
 * rule. Serialization round-trips through the same text form.
 */
using System;
using Rhino.Runtime.Code.Inspection;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Environments
{
  public class PackageSpec : ISerializable, IEquatable<PackageSpec>, IComparable<PackageSpec>
  {
    public enum VersionCompareRule
    {
      [EnumValueName("any")]
      Any = 0, // i.e dep.package = '*'
      [EnumValueName("exact")]
      Exact = 1, // i.e dep.package == 1.0.0
      [EnumValueName("newOrEqual")]
      NewerThanOrEqual = 2, // i.e dep.package >= 1.0.0
      [EnumValueName("new")]
      NewerThan = 3, // i.e dep.package > 1.0.0
      [EnumValueName("olderOrEqual")]
      OlderThanOrEqual = 4, // i.e dep.package <= 1.0.0
      [EnumValueName("old")]
      OlderThan = 5, // i.e dep.package < 1.0.0
    }


    protected const string RULE_ANY = "*";

    protected const string RULE_EXACT = "==";

    protected const string RULE_NEWER_OR_EQUAL = ">=";

    protected const string RULE_OLDER_OR_EQUAL = "<=";

    protected const string RULE_NEWER = ">";

    protected const string RULE_OLDER = "<";

    /// <summary>
    /// Any maps to "==" just like Exact; an unknown value returns defaultRule, or "==" when that is
    /// blank.
    /// </summary>
    public static string GetCompareRuleString(VersionCompareRule rule, string defaultRule = null) => rule switch
    {
      VersionCompareRule.Any or VersionCompareRule.Exact => RULE_EXACT,
      VersionCompareRule.NewerThanOrEqual => RULE_NEWER_OR_EQUAL,
      VersionCompareRule.NewerThan => RULE_NEWER,
      VersionCompareRule.OlderThanOrEqual => RULE_OLDER_OR_EQUAL,
      VersionCompareRule.OlderThan => RULE_OLDER,
      _ => string.IsNullOrWhiteSpace(defaultRule) ? RULE_EXACT : defaultRule,
    };

    /// <summary>
    /// "*" parses to Exact, not Any; an unknown string yields defaultRule, or Exact when none is
    /// given.
    /// </summary>
    public static VersionCompareRule GetCompareRule(string rule, VersionCompareRule? defaultRule = null) => rule switch
    {
      RULE_EXACT => VersionCompareRule.Exact,
      RULE_NEWER_OR_EQUAL => VersionCompareRule.NewerThanOrEqual,
      RULE_NEWER => VersionCompareRule.NewerThan,
      RULE_OLDER_OR_EQUAL => VersionCompareRule.OlderThanOrEqual,
      RULE_OLDER => VersionCompareRule.OlderThan,
      RULE_ANY => VersionCompareRule.Exact,
      _ => defaultRule ?? VersionCompareRule.Exact,
    };

    /// <summary>
    /// Until parsing or a constructor sets them, the id is "*" and the version is Any.
    /// </summary>
    public string Id { get; protected set; } = RULE_ANY;

    public PackageVersionSpec Version { get; protected set; } = PackageVersionSpec.Any;

    public VersionCompareRule CompareRule { get; protected set; }

    /// <summary>
    /// False only for the Any rule, which text with no operator gets when parsed.
    /// </summary>
    public bool HasVersion => CompareRule != VersionCompareRule.Any;

    public bool Verbose { get; protected set; }

    #region parsing

    protected PackageSpec() { }

    public PackageSpec(string spec)
    {
      ParseSpec(spec);
    }

    public PackageSpec(string id, PackageVersionSpec version)
    {
      if (string.IsNullOrWhiteSpace(id))
        throw new ArgumentNullException(nameof(id));

      if (version is null)
        throw new ArgumentNullException(nameof(version));

      Id = id;
      Version = version;
      // A spec built from an id and a version always uses the Exact rule.
      CompareRule = VersionCompareRule.Exact;
    }

    public PackageSpec(PackageSpec spec)
    {
      Id = spec.Id;
      Version = spec.Version;
      CompareRule = spec.CompareRule;
      Verbose = spec.Verbose;
    }

    /// <summary>
    /// Any exception thrown while parsing turns into false with a null spec.
    /// </summary>
    public bool TryParseSpec(string spec, out PackageSpec packageSpec)
    {
      try
      {
        packageSpec = new PackageSpec(spec);
        return true;
      }
      catch { }

      packageSpec = default;
      return false;
    }

    protected string GetSpec()
    {
      // With an Any version only the id is written. Otherwise the id, the rule operator and the
      // version are joined without spaces, e.g. "foo>=1.2"; an Any rule with a real version writes
      // "==".
      if (Version == PackageVersionSpec.Any)
      {
        return Id;
      }
      else
      {
        return $"{Id}{GetCompareRuleString(CompareRule)}{Version}";
      }
    }

    protected static bool TryParseSpec(string spec, out string id, out VersionCompareRule compareRule, out PackageVersionSpec version)
    {
      // The order of the tests matters: two-character operators come before one-character ones, so
      // "a>=1" is split on ">=" and not on ">", which would leave "=1" as the version.
      if (spec.Contains(RULE_EXACT))
      {
        kw(RULE_EXACT, out id, out version);
        compareRule = VersionCompareRule.Exact;
      }
      else if (spec.Contains(RULE_NEWER_OR_EQUAL))
      {
        kw(RULE_NEWER_OR_EQUAL, out id, out version);
        compareRule = VersionCompareRule.NewerThanOrEqual;
      }
      else if (spec.Contains(RULE_OLDER_OR_EQUAL))
      {
        kw(RULE_OLDER_OR_EQUAL, out id, out version);
        compareRule = VersionCompareRule.OlderThanOrEqual;
      }
      else if (spec.Contains(RULE_NEWER))
      {
        kw(RULE_NEWER, out id, out version);
        compareRule = VersionCompareRule.NewerThan;
      }
      else if (spec.Contains(RULE_OLDER))
      {
        kw(RULE_OLDER, out id, out version);
        compareRule = VersionCompareRule.OlderThan;
      }
      else
      {
        id = spec;
        compareRule = VersionCompareRule.Any;
        version = PackageVersionSpec.Any;
      }
      return true;

      // Splits on every occurrence of the operator and uses only the first two pieces, e.g.
      // "a==1.0" gives id "a" and version "1.0".
      void kw(string rule, out string n, out PackageVersionSpec v)
      {
        var tmp = spec.Split(new string[] { rule }, StringSplitOptions.None);
        n = tmp[0];
        v = new PackageVersionSpec(tmp[1]);
      }
    }

    // the main parser entry point
    void ParseSpec(string spec)
    {
      // Reversed operators are rejected first, since "a=>1" would otherwise be split on ">",
      // leaving the id "a=".
      if (spec.Contains("=>") || spec.Contains("=<"))
        throw new ArgumentException("Invalid equality symbol");

      if (TryParseSpec(spec, out var id, out var compareRule, out var version))
      {
        Id = id;
        CompareRule = compareRule;
        Version = version;
        Validate();
      }
      else if (string.IsNullOrWhiteSpace(spec))
        throw new EnvironException("Bad package spec");
      else throw new EnvironException($"Bad package spec \"{spec}\"");
    }

    void Validate()
    {
    }


    #endregion

    #region comparer 

    public static bool operator !=(PackageSpec left, PackageSpec right) => !(left == right);
    /// <summary>
    /// Two specs are equal when their ids match ignoring case and their versions and rules compare
    /// equal; two nulls are also equal.
    /// </summary>
    public static bool operator ==(PackageSpec left, PackageSpec right)
    {
      if (left is null)
        return right is null;

      return left.CompareTo(right) == 0;
    }
    public static bool operator >=(PackageSpec left, PackageSpec right)
    {
      if (right is null)
        return true;

      return left.CompareTo(right) >= 0;
    }

    public static bool operator <=(PackageSpec left, PackageSpec right)
    {
      if (left is null)
        return true;

      return left.CompareTo(right) <= 0;
    }

    /// <summary>
    /// When right is null, the result is true exactly when left is not null.
    /// </summary>
    public static bool operator >(PackageSpec left, PackageSpec right)
    {
      if (right is null)
      {
        if (left != null)
          return true;
        else
          return false;
      }
      return left.CompareTo(right) > 0;
    }
    public static bool operator <(PackageSpec left, PackageSpec right)
    {
      if (left is null)
      {
        if (right != null)
          return true;
        else
          return false;
      }
      return left.CompareTo(right) < 0;
    }

    public virtual bool Matches(IPackage package)
    {
      if (package is null)
        return false;

      // The id test ignores case with invariant culture; only then is the version checked.
      return Id.Equals(package.Id, StringComparison.InvariantCultureIgnoreCase) && Matches(package.Version);
    }

    public virtual bool Matches(PackageSpec other)
    {
      if (other is null)
        return false;

      return Id.Equals(other.Id, StringComparison.InvariantCultureIgnoreCase) && Matches(other.Version);
    }

    public virtual bool Matches(PackageVersionSpec version)
    {
      if (version is null)
        return false;
      // This spec's version and rule decide how the given version is tested; a null version never
      // matches.
      return Version.Matches(version, CompareRule);
    }

    public int CompareTo(PackageSpec other)
    {
      if (other is null)
        return 1;

      // Ids that differ only in case count as the same; other ids are ordered with the
      // culture-sensitive string comparison.
      if (!Id.Equals(other.Id, StringComparison.OrdinalIgnoreCase))
        return Id.CompareTo(other.Id);

      var versionCompare = Version.CompareTo(other.Version);
      if (versionCompare != 0)
        return versionCompare;

      // Rules are ordered by their enum value: Any, Exact, NewerThanOrEqual, NewerThan,
      // OlderThanOrEqual, OlderThan.
      return CompareRule.CompareTo(other.CompareRule);
    }

    public bool Equals(PackageSpec other) => CompareTo(other) == 0;

    public override bool Equals(object obj) => Equals(obj as PackageSpec);

    /// <summary>
    /// The hash leaves out the version. Specs that compare equal share an id ignoring case and a
    /// rule, so their hashes agree.
    /// </summary>
    public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(Id) ^ (int)CompareRule;

    public override string ToString() => GetSpec();

    #endregion

    #region ISerializable

    /// <summary>
    /// Reading parses the text again, replacing the id, rule and version in place.
    /// </summary>
    public virtual void Read(IReader reader) => ParseSpec(reader.ReadString());

    public virtual void Write(IWriter writer) => writer.WriteString(GetSpec());

    #endregion

  }
}

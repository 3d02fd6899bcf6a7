namespace Rhino.Runtime.Code.Environments;

using Rhino.Runtime.Code.Serialization;

using System;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// Describes a package version specification. Normally this should be
/// supplied in a form compatible with usage of NuGet. e.g. \"#.#.#.\"
/// The ultimate goal is to achieve compatibility with semantic versioning.
/// https://semver.org/spec/v2.0.0.html.
/// </summary>
public class PackageVersionSpec :
  IEquatable<PackageVersionSpec>
  , IComparable<PackageVersionSpec>
  , IComparable
  , ISerializable
{
  static readonly Regex s_versionFinder = new Regex(@"(?<major>\d+|\*)(\.(?<minor>\d+|\*))?(\.(?<patch>\d+|\*))?(\-(?<release>[^\n\r\+]*))?(\+(?<build>[^.\n\r]*))?");
  protected const string RULE_ANY = "*";

  /// <summary>
  /// Gets a default version spec wild card.
  /// </summary>
  public static PackageVersionSpec Any { get; } = new PackageVersionSpec(RULE_ANY);

  public bool HasMajor => Major > -1;

  public bool HasMinor => Minor > -1;

  public bool HasPatch => Patch > -1;

  public bool HasPreRelease => !string.IsNullOrWhiteSpace(PreRelease);

  public bool HasBuild => Build > -1;

  /// <summary>
  /// Gets the major version. Represents drastic changes that may break
  /// backwards compatibility.
  /// </summary>
  public int Major { get; protected set; } = -1;

  /// <summary>
  /// Gets the minor version. Represents changes that backwards
  /// compatible in an API sense.
  /// </summary>
  public int Minor { get; protected set; } = -1;

  /// <summary>
  /// Gets the patch version. Represents backwards compatible bug fixes.
  /// </summary>
  public int Patch { get; protected set; } = -1;

  /// <summary>
  /// Gets the prerelease version. Represents changes that are backwards
  /// compatible in an API sense.
  /// </summary>
  public string PreRelease { get; protected set; } = string.Empty;

  /// <summary>
  /// Gets the build information. Represents policy specific usages.
  /// </summary>
  public int Build { get; protected set; } = -1;

  [DataConstructor]
  protected PackageVersionSpec() { }

  /// <summary>
  /// Initializes a new instance of the <see cref="PackageVersionSpec"/> class.
  /// A versions specification that should matches a \"#.#.#.\" form and utilizes
  /// wildchars to denote a range of values.
  /// </summary>
  /// <param name="spec">The version spec.</param>
  public PackageVersionSpec(string spec)
  {
    ParseSpec(spec);
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="PackageVersionSpec"/> class.
  /// Creates a copy of the <see cref="PackageVersionSpec"/> that was supplied.
  /// </summary>
  /// <param name="version">The version to copy into this instance.</param>
  public PackageVersionSpec(PackageVersionSpec version)
  {
    Major = version.Major;
    Minor = version.Minor;
    Patch = version.Patch;
    PreRelease = version.PreRelease;
    Build = version.Build;
  }

  public bool TryParseSpec(string spec, out PackageVersionSpec versionSpec)
  {
    try
    {
      versionSpec = new PackageVersionSpec(spec);
      return true;
    }
    catch
    {
      versionSpec = null;
      return false;
    }
  }

  protected string GetSpec()
  {
    StringBuilder versionspec = new StringBuilder();
    if (Major > -1)
    {
      versionspec.Append(Major);
      if (Minor > -1)
      {
        versionspec.Append('.');
        versionspec.Append(Minor);
        if (Patch > -1)
        {
          versionspec.Append('.');
          versionspec.Append(Patch);
        }
      }
      if (!string.IsNullOrEmpty(PreRelease))
      {
        versionspec.Append('-');
        versionspec.Append(PreRelease);
      }
      if (Build > -1)
      {
        versionspec.Append('+');
        versionspec.Append(Build);
      }
    }
    else
    {
      versionspec.Append('*');
    }
    return versionspec.ToString();
  }

  protected static bool TryParseSpec(string spec, out int major, out int minor, out int patch, out string prerelease, out int build)
  {
    Match m = s_versionFinder.Match(spec);
    major = -1;
    minor = -1;
    patch = -1;
    prerelease = string.Empty;
    build = -1;
    if (m.Success)
    {
      if (TryGetGroupValue(nameof(major), out string my, ref m) && int.TryParse(my, out int majorValue)) major = majorValue;
      if (TryGetGroupValue(nameof(minor), out string mi, ref m) && int.TryParse(mi, out int minorValue)) minor = minorValue;
      if (TryGetGroupValue(nameof(patch), out string pa, ref m) && int.TryParse(pa, out int patchValue)) patch = patchValue;
      if (TryGetGroupValue("release", out string pr, ref m)) prerelease = pr;
      if (TryGetGroupValue(nameof(build), out string bu, ref m) && int.TryParse(bu, out int buildValue)) build = buildValue;
      return true;
    }

    return false;

    static bool TryGetGroupValue(string key, out string value, ref Match m)
    {
      string g = m.Groups[key].Value;
      if (!string.IsNullOrEmpty(g))
      {
        value = g;
        return true;
      }
      value = null;
      return false;
    }
  }

  void ParseSpec(string spec)
  {
    if (TryParseSpec(spec, out int major, out int minor, out int patch, out string prerelease, out int build))
    {
      Major = major;
      Minor = minor;
      Patch = patch;
      PreRelease = prerelease;
      Build = build;
      Validate();
      return;
    }

    if (string.IsNullOrWhiteSpace(spec))
      throw new EnvironException("Bad version spec");

    throw new EnvironException($"Bad version spec \"{spec}\"");
  }
  /// <summary>
  /// <para>
  /// Validates a <see cref="PackageVersionSpec"/> that was created.
  /// </para>
  /// <exception cref="ArgumentException">Thrown if validation fails.</exception>
  /// </summary>
  void Validate()
  {
    if (Patch > -1 && Minor == -1)
      throw new ArgumentException("Patch can not be more specific than Minor");

    if (Minor > -1 && Major == -1)
      throw new ArgumentException("Minor can not be more specific than Major");

    if (!string.IsNullOrEmpty(PreRelease) && Major == -1)
      throw new ArgumentException("PreRelease can not be more specific than Major");

    if (Build > -1 && Major == -1)
      throw new ArgumentException("Build can not be more specific than Major");
  }

  /// <summary>
  /// Equality operator.
  /// </summary>
  /// <param name="left">The left operand.</param>
  /// <param name="right">The right operand.</param>
  /// <returns>True if the objects are considered the equal, otherwise false.</returns>
  public static bool operator !=(PackageVersionSpec left, PackageVersionSpec right)
  {
    return !(left == right);
  }

  /// <summary>
  /// Equality operator.
  /// </summary>
  /// <param name="left">The left operand.</param>
  /// <param name="right">The right operand.</param>
  /// <returns>True if the objects are considered the equal, otherwise false.</returns>
  public static bool operator ==(PackageVersionSpec left, PackageVersionSpec right)
  {
    if (left is null)
      return right is null;

    return left.CompareTo(right) == 0;
  }

  /// <summary>
  /// Greater than or equal to operator.
  /// </summary>
  /// <param name="left">The left operand.</param>
  /// <param name="right">The right operand.</param>
  /// <returns>True if the left is greater than right, otherwise false.</returns>
  public static bool operator >=(PackageVersionSpec left, PackageVersionSpec right)
  {
    if (right is null)
      return true;

    return left.CompareTo(right) >= 0;
  }

  /// <summary>
  /// Less than or equal to operator.
  /// </summary>
  /// <param name="left">The left operand.</param>
  /// <param name="right">The right operand.</param>
  /// <returns>True if the left is less than or equal to right, otherwise false.</returns>
  public static bool operator <=(PackageVersionSpec left, PackageVersionSpec right)
  {
    if (left is null)
      return true;

    return left.CompareTo(right) <= 0;
  }

  /// <summary>
  /// Greater than operator.
  /// </summary>
  /// <param name="left">The left operand.</param>
  /// <param name="right">The right operand.</param>
  /// <returns>True if the left is greater than right, otherwise false.</returns>
  public static bool operator >(PackageVersionSpec left, PackageVersionSpec right)
  {
    if (right is null)
    {
      if (left is not null)
        return true;

      return false;
    }

    return left.CompareTo(right) > 0;
  }

  /// <summary>
  /// Less than operator.
  /// </summary>
  /// <param name="left">The left operand.</param>
  /// <param name="right">The right operand.</param>
  /// <returns>True if the left is less than right, otherwise false.</returns>
  public static bool operator <(PackageVersionSpec left, PackageVersionSpec right)
  {
    if (left is null)
    {
      if (right is not null)
        return true;

      return false;
    }

    return left.CompareTo(right) < 0;
  }

  /// <summary>
  /// Conversion operator to convert from a <see cref="string"/>
  /// to a <see cref="PackageVersionSpec"/>
  /// </summary>
  /// <param name="spec">The version spec.</param>
  public static implicit operator PackageVersionSpec(string spec)
  {
    return new PackageVersionSpec(spec);
  }

  /// <summary>
  /// Checks if the <see cref="PackageVersionSpec"/> instance contains the
  /// provided version under the provided rule.
  /// </summary>
  /// <param name="version">The version to evaluate.</param>
  /// <param name="compareRule">The version compare rule to be used.</param>
  /// <returns>
  /// True if the version is contained in the specification under the rule,
  /// otherwise false.
  /// </returns>
  public bool Matches(PackageVersionSpec version, PackageSpec.VersionCompareRule compareRule)
  {
    if (version is null)
      return false;

    switch (compareRule)
    {
      case PackageSpec.VersionCompareRule.Exact:
        // See https://docs.npmjs.com/cli/v6/using-npm/semver for version matching rules.
        // * meaning any, 2 matches 2, 2.1 or 2.1.3, 2.1 matches 2.1 or 2.1.3, etc.
        bool maj = Major <= -1 || version.Major == Major;
        bool min = Minor <= -1 || version.Minor == Minor;
        bool pat = Patch <= -1 || version.Patch == Patch;
        bool pre = string.IsNullOrWhiteSpace(PreRelease) || version.PreRelease.Equals(PreRelease, StringComparison.InvariantCultureIgnoreCase);
        bool bui = Build <= -1 || version.Build == Build;
        return maj && min && pat && pre && bui;
      case PackageSpec.VersionCompareRule.NewerThanOrEqual:
      case PackageSpec.VersionCompareRule.NewerThan:
        if (TryIsNewerThan(version.Major, Major, out bool mj))
          return mj;
        if (TryIsNewerThan(version.Minor, Minor, out bool mi))
          return mi;
        if (TryIsNewerThan(version.Patch, Patch, out bool pa))
          return pa;
        if (TryIsNewerThan(version.PreRelease, PreRelease, out bool pr))
          return pr;
        if (TryIsNewerThan(version.Build, Build, out bool bu))
          return bu;
        return compareRule == PackageSpec.VersionCompareRule.NewerThanOrEqual;
      case PackageSpec.VersionCompareRule.OlderThanOrEqual:
      case PackageSpec.VersionCompareRule.OlderThan:
        if (TryIsOlderThan(version.Major, Major, out bool omj))
          return omj;
        if (TryIsOlderThan(version.Minor, Minor, out bool omi))
          return omi;
        if (TryIsOlderThan(version.Patch, Patch, out bool opa))
          return opa;
        if (TryIsOlderThan(version.PreRelease, PreRelease, out bool opr))
          return opr;
        if (TryIsOlderThan(version.Build, Build, out bool obu))
          return obu;
        return compareRule == PackageSpec.VersionCompareRule.OlderThanOrEqual;
      case PackageSpec.VersionCompareRule.Any:
      default:
        return true;
    }
  }

  /// <summary>
  /// Compare another <see cref="PackageVersionSpec"/> and determine ordering.
  /// </summary>
  /// <param name="other">The other to compare to.</param>
  /// <returns>0 if equal, -1 if less, and 1 if greater.</returns>
  public int CompareTo(PackageVersionSpec other)
  {
    if (other is null)
      return 1;

    int order = Major.CompareTo(other.Major);
    if (order != 0)
      return order;

    order = Minor.CompareTo(other.Minor);
    if (order != 0)
      return order;

    order = Patch.CompareTo(other.Patch);
    if (order != 0)
      return order;

    order = HasPreRelease == other.HasPreRelease ? PreRelease.CompareTo(other.PreRelease) : (HasPreRelease ? -1 : 1);
    if (order != 0)
      return order;

    order = Build.CompareTo(other.Build);
    if (order != 0)
      return order;

    return 0;
  }

  /// <inheritdoc/>
  public int CompareTo(object obj)
  {
    return CompareTo(obj as PackageVersionSpec);
  }

  /// <inheritdoc/>
  public bool Equals(PackageVersionSpec other)
  {
    return CompareTo(other) == 0;
  }

  /// <inheritdoc/>
  public override bool Equals(object obj)
  {
    return Equals(obj as PackageVersionSpec);
  }

  /// <inheritdoc/>
  public override string ToString()
  {
    return GetSpec();
  }

  /// <inheritdoc/>
  public override int GetHashCode()
  {
    return GetSpec().GetHashCode();
  }

  static bool TryIsNewerThan(int otherversion, int version, out bool result)
  {
    result = false;
    if (otherversion <= -1 && version > -1)
    {
      result = false;
      return true;
    }

    if (otherversion > -1 && version <= -1)
    {
      result = true;
      return true;
    }

    if (otherversion < version)
    {
      result = false;
      return true;
    }

    if (otherversion > version)
    {
      result = true;
      return true;
    }

    return false;
  }

  static bool TryIsNewerThan(string otherprerelease, string prerelease, out bool result)
  {
    result = false;
    int compare = string.IsNullOrWhiteSpace(otherprerelease) == string.IsNullOrWhiteSpace(prerelease) ? otherprerelease.CompareTo(prerelease) : (string.IsNullOrWhiteSpace(otherprerelease) ? 1 : -1);
    if (compare < 0)
    {
      result = false;
      return true;
    }

    if (compare > 0)
    {
      result = true;
      return true;
    }

    return false;
  }

  static bool TryIsOlderThan(int otherversion, int version, out bool result)
  {
    result = false;
    if (otherversion <= -1 && version > -1)
    {
      result = true;
      return true;
    }

    if (otherversion > -1 && version <= -1)
    {
      result = false;
      return true;
    }

    if (otherversion < version)
    {
      result = true;
      return true;
    }

    if (otherversion > version)
    {
      result = false;
      return true;
    }

    return false;
  }

  static bool TryIsOlderThan(string otherprerelease, string prerelease, out bool result)
  {
    result = false;
    int compare = string.IsNullOrWhiteSpace(otherprerelease) == string.IsNullOrWhiteSpace(prerelease) ? otherprerelease.CompareTo(prerelease) : (string.IsNullOrWhiteSpace(otherprerelease) ? 1 : -1);
    if (compare < 0)
    {
      result = true;
      return true;
    }

    if (compare > 0)
    {
      result = false;
      return true;
    }

    return false;
  }
  public virtual void Read(IReader reader)
  {
    ParseSpec(reader.ReadString());
  }

  public virtual void Write(IWriter writer)
  {
    writer.WriteString(GetSpec());
  }
}

/*
 * Package path spec for a ".whl" file, taking id and version from the dash-separated file name and
 * keeping the path as its location and its text form.
 */
namespace Rhino.Runtime.Code.Environments;

using System;
using System.IO;

/// <summary>
/// Describes a python wheel package specification.
/// </summary>
public class PythonWheelSpec : PackagePathSpec
{
  public static bool TryCreateFromPath(string path, out PythonWheelSpec wheelSpec)
  {
    wheelSpec = null;
    // Non-wheel paths return false, but a wheel with a malformed name throws instead of returning
    // false.
    if (path.EndsWith(".whl", StringComparison.InvariantCultureIgnoreCase))
    {
      // E.g. "pkg-1.2.0-py3-none-any.whl" splits into 5 terms, giving id "pkg" and version
      // "1.2.0"; a name with 6 terms is also accepted.
      string[] termsRaw = Path.GetFileName(path).Split('-');
      if (termsRaw.Length != 5 && termsRaw.Length != 6)
        throw new Exception("Bad wheel resource name");
      string id = termsRaw[0];
      PackageVersion version = new PackageVersion(new PackageVersionSpec(termsRaw[1]));
      wheelSpec = new PythonWheelSpec(id, version, path);
      return true;
    }
    return false;
  }

  public PythonWheelSpec(string id, PackageVersionSpec version, string location) :
    base(id, version, location) { }

  public PythonWheelSpec(PackageSpec packageSpec) :
    base(packageSpec) { }

  /// <summary>
  /// Resolves Location against baseUri and, on success, returns a new wheel spec carrying the
  /// resolved path with the same id and version.
  /// </summary>
  public override bool TryGetPath(out PackagePathSpec entry, Uri baseUri = null)
  {
    entry = null;
    if (TryGetPath(out string path, baseUri))
    {
      entry = new PythonWheelSpec(Id, Version, path);
      return true;
    }
    return false;
  }

  public override bool TryGetPath(out string path, Uri baseUri = null) => TryGetFilePath(Location, out path, baseUri);

  public override string ToString() => Location;
}

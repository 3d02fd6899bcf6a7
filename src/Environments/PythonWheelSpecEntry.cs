/*
 * Wraps a wheel spec built from a path into a spec entry for a line, written as "# wheel:"
 * followed by the wheel's location.
 */
namespace Rhino.Runtime.Code.Environments;

/// <summary>
/// Describes a package specification path for a wheel.
/// </summary>
public sealed class PythonWheelSpecEntry : PackageSpecEntry
{
  /// <summary>
  /// Returns false for non-wheel paths, while a malformed wheel file name throws from the wheel
  /// spec factory instead.
  /// </summary>
  public static bool TryCreateFromPath(int lineNumber, string path, out PythonWheelSpecEntry wheelSpecEntry)
  {
    wheelSpecEntry = null;
    if (PythonWheelSpec.TryCreateFromPath(path, out PythonWheelSpec wheelSpec))
    {
      wheelSpecEntry = new PythonWheelSpecEntry(lineNumber, wheelSpec);
      return true;
    }
    return false;
  }

  public PythonWheelSpecEntry(int lineNumber, PythonWheelSpec spec)
    : base(lineNumber, spec, $"# wheel: {spec}") { }
}

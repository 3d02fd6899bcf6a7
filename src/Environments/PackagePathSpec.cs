using System;
using System.IO;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Environments
{
  /// <summary>
  /// Describes a set of local file system or remote dependencies.
  /// /// <see cref="EmbeddedResource"/>
  /// </summary>
  public abstract class PackagePathSpec : PackageSpec
  {
    /// <summary>
    /// Returns the <see cref="PackageSpec"/> for this <see cref="PackagePathSpec"/>.
    /// </summary>
    /// <param name="entry"></param>
    /// <param name="baseUri"></param>
    /// <returns></returns>
    public abstract bool TryGetPath(out PackagePathSpec entry, Uri baseUri = null);

    /// <summary>
    /// Gets the path for this <see cref="PackagePathSpec"/>.
    /// </summary>
    /// <param name="path"></param>
    /// <param name="baseUri"></param>
    /// <returns></returns>
    public abstract bool TryGetPath(out string path, Uri baseUri = null);

    public string Location { get; }

    public PackagePathSpec(string id, PackageVersionSpec version, string path) : base(id, version)
    {
      Location = path.ToNormPath();
      CompareRule = VersionCompareRule.Exact;
    }

    public PackagePathSpec(PackageSpec packageSpec) : base(packageSpec)
    {
      Location = packageSpec.Id;
      CompareRule = VersionCompareRule.Exact;
    }

    protected static bool TryGetFilePath(string path, out string filePath, Uri baseUri = null)
    {
      filePath = null;
      if (string.IsNullOrEmpty(path))
        return false;

      var fullPath = path;
      if (File.Exists(fullPath))
      {
        filePath = fullPath;
        return true;
      }

      var baseFilePath = GetFilePath(baseUri);
      if (baseFilePath is null)
        return false;

      // if baseFileUri is an existing file, use its folder
      if (File.Exists(baseFilePath))
        baseFilePath = Path.GetDirectoryName(baseFilePath);

      fullPath = Path.GetFullPath(Path.Combine(baseFilePath, path));
      if (File.Exists(fullPath))
      {
        filePath = fullPath;
        return true;
      }
      return false;
    }

    protected static string GetFilePath(Uri baseUri)
    {
      if (baseUri?.IsFile != true)
        return null;

      var basePath = baseUri.ToPath();
      if (Directory.Exists(basePath))
        return basePath;

      return Path.GetDirectoryName(basePath);
    }
  }
}

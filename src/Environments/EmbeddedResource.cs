using System;
using System.Reflection;
using System.IO;
using System.IO.Compression;
using System.Linq;


namespace Rhino.Runtime.Code.Environments
{
  public abstract class EmbeddedResource : Attribute
  {
    public Assembly Assembly { get; }
    public string ResourceKey { get; }

    public EmbeddedResource(Assembly assembly, string key)
    {
      ResourceKey = key;
      Assembly = assembly;
    }

    /// Extract the resource to a temp folder.
    public ExtractResult Extract() => ExtractTo(Path.GetTempPath());

    /// Extract the resource to the given folder.
    public ExtractResult ExtractTo(string extractPath) => ExtractTo(Assembly, ResourceKey, extractPath, GetExtractFileName());

    /// Extract the resource to a temp folder and unpack the zip to a sub folder of the temp folder.
    /// Returns the extraction directory.
    public ExtractZipResult ExtractZip(bool deleteZipAfterExtract = false)
    {
      var exres = Extract();
      if (exres.Success)
        return ExtractZipTo(exres.Value, Path.Combine(Path.GetTempPath(), ResourceKey + "_extracted"), deleteZipAfterExtract);

      return new ExtractZipResult(exres);
    }

    public ExtractZipResult ExtractZipTo(string extractPath, bool deleteZipAfterExtract = false)
    {
      var exres = ExtractTo(extractPath);
      if (exres.Success)
        return ExtractZipTo(exres.Value, extractPath, deleteZipAfterExtract);

      return new ExtractZipResult(exres);
    }

    /// Extract the resource to a the given path.
    /// The full file path is returned in case of success.
    /// <see cref="ExtractTo(string)"/>
    protected static ExtractResult ExtractTo(Assembly assembly, string resourceKey, string extractPath, string extractFileName)
    {
      try
      {
        // procure dir
        if (!Directory.Exists(extractPath))
          Directory.CreateDirectory(extractPath);

        // find resource
        var resource = assembly.GetManifestResourceNames().FirstOrDefault(x => x.Contains(resourceKey));
        if (string.IsNullOrEmpty(resource))
          throw new ArgumentException($"\"{resourceKey}\" was not found embedded in \"{assembly.FullName}\"");

        // open resource and stream it out
        var fullExtractPath = Path.Combine(extractPath, extractFileName);
        using (var resStream = assembly.GetManifestResourceStream(resource))
        {
          using var fileStream = new FileStream(fullExtractPath, FileMode.Create);
          resStream.CopyTo(fileStream);
        }
        return new ExtractResult(fullExtractPath);
      }
      catch (Exception ex)
      {
        return new ExtractResult($"Error extracting \"{resourceKey}\" from \"{assembly.FullName}\"", ex);
      }
    }

    /// Extract the given zip file to a the given path.
    /// The extraction path is returned in case off success.
    protected static ExtractZipResult ExtractZipTo(string zipFilePath, string extractPath, bool deleteZipAfterExtract)
    {
      try
      {
        ExtractZipResult res;
        using (ZipArchive archive = ZipFile.OpenRead(zipFilePath))
        {
          archive.ExtractToDirectory(extractPath);
          var entries = Directory.EnumerateFileSystemEntries(extractPath).ToArray();
          res = new ExtractZipResult(entries);
        }

        // delete the zip after we read it
        if (deleteZipAfterExtract)
          File.Delete(zipFilePath);

        return res;
      }
      catch (Exception ex)
      {
        return new ExtractZipResult($"Error extracting zip resource from {zipFilePath} to {extractPath}", ex);
      }
    }

    protected virtual string GetExtractFileName() => ResourceKey;
  }
}

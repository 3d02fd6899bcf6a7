using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code
{
  public static partial class RhinoCode
  {
    /// <summary>
    /// Represents a staging directory helper.
    /// </summary>
    public static class Stage
    {
      /// <summary>
      /// Gets the staging directory path.
      /// </summary>
      public static string Directory { get => Path.Combine(RhinoCode.Directory, "stage"); }

      /// <summary>
      /// Creates a new staging path, with just a random file name.
      /// </summary>
      public static string New()
      {
        Directory.EnsureDirectory();
        return Path.Combine(Directory, Path.GetRandomFileName());
      }

      /// <summary>
      /// Creates a new staging path with the given name.
      /// </summary>
      public static string New(string name)
      {
        return Path.Combine(Directory, name);
      }

      /// <summary>
      /// Creates a new unique ID from the given string.
      /// </summary>
      public static string CreateUniqueId(string value)
      {
        using (var sha256 = SHA256.Create())
        {
          var bytes = sha256.ComputeHash(Encoding.UTF8.GetBytes(value));

          // use the last 6 bytes once the hash has been created, as this
          // guarantees us filesystem-friendly characters
          var base64 = Convert.ToBase64String(
            bytes
              .Skip(bytes.Length - 6)
              .Take(6)
              .ToArray())
            .Replace("/", "_");

          // return the id (the last 8 characters of the base64 string)
          return base64.Substring(base64.Length - 8, 8);
        }
      }

      private static TimeSpan s_purgeAnyBefore = TimeSpan.FromDays(30);
      /// <summary>
      /// Purges the directory of old files.
      /// </summary>
      public static void Purge()
      {
        Directory.PurgeFiles(s_purgeAnyBefore);
      }

      /// <summary>
      /// Purges the directory of old files.
      /// </summary>
      /// <param name="before"></param>
      public static void Purge(TimeSpan before)
      {
        Directory.PurgeFiles(before);
      }

      /// <summary>
      /// Represents a stage that is used to cache language libraries.
      /// </summary>
      public static class LanguageLibraries
      {
        /// <summary>
        /// Splitter of cached directories.
        /// </summary>
        const char SPLITTER = '.';

        private static TimeSpan s_purgeAnyBefore = TimeSpan.FromDays(30);

        /// <summary>
        /// Gets the staging directory path.
        /// </summary>
        public static string Directory { get => Path.Combine(RhinoCode.Directory, "libs"); }

        static LanguageLibraries()
        {
          // make sure we can write to the cache location, so any and all
          // exceptions are triggered as early as possible
          (Directory).EnsureDirectory();
        }

        public static bool TryFindStage(
          IDeployedLanguageLibrary library,
          TargetRuntime runtime,
          LibraryBuildOptions options,
          out CompileReference reference)
        {
          reference = null;
          
          if (TryGetStage(library, runtime, options, out var id, out var path))
          {
            var root = Path.Combine(path.ToString(), library.Name);
            if (System.IO.Directory.Exists(root))
            {
              reference = CompileReference.FromPath(root);
              return true;
            }
          }

          return false;
        }

        public static bool TryFindStage(
          ICompiledLanguageLibrary library,
          TargetRuntime runtime,
          LibraryBuildOptions options,
          out CompileReference reference)
        {
          reference = null;
          
          if (TryGetStage(library, runtime, options, out var id, out var path))
          {
            var assembly = Path.Combine(path, library.Name + ".dll");
            if (File.Exists(assembly))
            {
              reference = CompileReference.FromCompiledLanguageLibrary(
                library, assembly);
              return true;
            }
          }

          return false;
        }

        public static bool TryStage(
          ILanguageLibrary library,
          TargetRuntime runtime,
          LibraryBuildOptions options,
          out string id,
          out string cachePath)
        {
          // generate unique Id
          id = RhinoCode.Stage.CreateUniqueId(library.Signature);
          cachePath = GetCachePath(id, runtime, options);
          return true;
        }

        public static bool TryUnStage(ILanguageLibrary library, TargetRuntime runtime, LibraryBuildOptions options)
        {
          var cachePath = GetCachePath(
            RhinoCode.Stage.CreateUniqueId(library.Signature),
            runtime,
            options);
          if (System.IO.Directory.Exists(cachePath))
          {
            try
            {
              System.IO.Directory.Delete(cachePath, true);
              return true;
            }
            catch (Exception ex)
            {
              RhinoCode.Logger.Error($"Error unstaging library {library} | {ex}");
            }
          }
          
          return false;
        }

        private static bool TryGetStage(
          ILanguageLibrary library,
          TargetRuntime runtime,
          LibraryBuildOptions options,
          out string id,
          out string cachePath)
        {
          // generate unique Id
          id = RhinoCode.Stage.CreateUniqueId(library.Signature);
          cachePath = GetCachePath(id, runtime, options);
          if (System.IO.Directory.Exists(cachePath))
            return true;
          return false;
        }

        private static string GetCachePath(
          string id, TargetRuntime runtime, LibraryBuildOptions options)
        {
          var name = id;
          if (runtime != TargetRuntime.Any)
            name += SPLITTER + runtime.GetValueName();
          if (options.BuildKind != BuildKind.All)
            name += SPLITTER + options.BuildKind.GetValueName();
          return Path.GetFullPath(Path.Combine(
            options.HasBuildPath ? options.BuildPath : Directory,
            name));
        }
      }
    }
  }
}

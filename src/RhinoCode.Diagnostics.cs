using System.Linq;
using System.Security.Cryptography;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Logging;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code
{
  /// <summary>
  /// Represents a collection of values related to defaults, configuration
  /// extension points, -- mostly runtime related that don't belong
  /// to a specific project or library.
  /// </summary>
  public static partial class RhinoCode
  {
    /// <summary>
    /// Finds related diagnostics IDs used in the code libraries.
    /// </summary>
    public static class DiagnosticIds
    {
      /// <summary>
      /// Occurs when reading a package specification fails to parse the file.
      /// </summary>
      public const string PackageSpecParseError = "RCODE001";
      
      /// <summary>
      /// Occurs when a a build fails.
      /// </summary>
      public const string TryBuildError = "RCODE002";
      
      /// <summary>
      /// Occurs when a local assembly reference is missing.
      /// </summary>
      public const string AssemblyRefMissingError = "RCODE003";
      
      /// <summary>
      /// Occurs when an assembly cannot be loaded.
      /// </summary>
      public const string AssemblyRefLoadError = "RCODE004";

      /// <summary>
      /// Occurs when a NuGet reference is missing from local
      /// package directories.
      /// </summary>
      public const string NuGetRefMissingError = "RCODE005";
      
      /// <summary>
      /// Occurs when a NuGet package specification cannot parse
      /// a package reference.
      /// </summary>
      public const string NuGetRefParseError = "RCODE006";

      /// <summary>
      /// Occurs when an attempt to execute code fail.
      /// </summary>
      public const string TryExecuteError = "RCODE007";
      
      /// <summary>
      /// Occurs when a library object cannot be built.
      /// </summary>
      public const string LibraryBuildError = "RLIB001";

      /// <summary>
      /// Occurs when a library cannot be staged.
      /// </summary>
      public const string LibraryStageError = "RLIB002";
    }
  }
}

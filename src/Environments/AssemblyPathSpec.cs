/*
 * Locates and loads .NET assemblies described as package path specs. The static helpers check that
 * a path looks like an assembly file and resolve it directly or against a base URI through the
 * inherited file lookup. They then load it, retrying by simple name when the runtime reports the
 * assembly as already loaded. Failures end in a load exception, or in false with a null assembly
 * in the Try variants. Instance members run the same helpers on the spec's Location, and path
 * lookup falls back to asking the runtime where an assembly named by Id was loaded from.
 */
using System;
using System.Reflection;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;


namespace Rhino.Runtime.Code.Environments
{
  /// <summary>
  /// https://learn.microsoft.com/en-us/windows/apps/package-and-deploy/files?tabs=csharp#assemblies
  /// </summary>
  public class AssemblyPathSpec : PackagePathSpec
  {
    public const string SYSTEM_PRIVATE_CORELIB = "System.Private.CoreLib";
    public const string MSCORELIB = "mscorlib";
    public const string ASSEMBLY_EXTENSION = "dll";

    /// <summary>
    /// LoadAssembly rejects names matching any pattern here before any file lookup; the pattern is
    /// unanchored, so any name containing it matches.
    /// </summary>
    static readonly Regex[] s_skipAssemblies = new Regex[]
    {
      new Regex(@"System\.Private\.CoreLib")
    };

    /// <summary>
    /// The id is the file name without extension and the version is Zero, e.g. "libs/Foo.Bar.dll"
    /// gives id "Foo.Bar" with that path as Location.
    /// </summary>
    public static AssemblyPathSpec FromPath(string spec) => new AssemblyPathSpec(Path.GetFileNameWithoutExtension(spec), PackageVersion.Zero, spec);

    public static bool IsAssemblyFile(string path)
    {
      // Only the last three letters are tested, ignoring case, so "a.DLL" passes here; every other
      // path is left to the platform check.
      if (path.EndsWith(ASSEMBLY_EXTENSION, System.StringComparison.InvariantCultureIgnoreCase))
        return true;
      return RhinoCode.Platforms.IsAssemblyFile(path);
    }

    /// <summary>
    /// Same as the overload below, but the loaded assembly is discarded.
    /// </summary>
    public static bool TryLoadAssembly(string path, Uri baseUri = null) => TryLoadAssembly(path, out var a, baseUri);

    public static bool TryLoadAssembly(string path, out Assembly assembly, Uri baseUri = null)
    {
      // Every exception from LoadAssembly is swallowed, including the argument and invalid-file
      // ones, so callers only see false.
      try
      {
        assembly = LoadAssembly(path, baseUri);
        return true;
      }
      catch { }
      assembly = null;
      return false;
    }

    public static Assembly LoadAssembly(string path, Uri baseUri = null)
    {
      if (string.IsNullOrEmpty(path))
        throw new System.ArgumentNullException(nameof(path));

      if (!IsAssemblyFile(path))
        throw new InvalidAssemblyFileException(path);

      // The skip patterns are tested against the name without extension, e.g.
      // "System.Private.CoreLib.dll" is tested as "System.Private.CoreLib".
      var aname = Path.GetFileNameWithoutExtension(path);
      if (s_skipAssemblies.Any(s => s.IsMatch(aname)))
        throw new InvalidAssemblyException(path);

      // When the file exists neither as given nor relative to baseUri, no load is tried and the
      // exception at the end is thrown.
      if (TryGetFilePath(path, out var filePath, baseUri))
      {
        try
        {
          RhinoCode.Logger.Debug($"Loading dotnet assembly @ {filePath}");
          return Assembly.LoadFrom(filePath);
        }
        catch (System.Exception ex)
        {
          try
          {
            // The runtime's message text is checked for "is already loaded", and in that case the
            // assembly is loaded by its simple name. Any other failure is logged and ends in the
            // exception below.
            if (ex.Message.Contains("is already loaded"))
              return Assembly.Load(aname);
            else
              RhinoCode.Logger.Error(  $"Failed to load assembly from {filePath} | {ex}");
          }
          catch(System.Exception aex) {
            
            RhinoCode.Logger.Error( $"Failed to load assembly {aname} | {aex}");
          }
        }
      }
      // Reached when the file was not found, or when loading failed and no fallback returned an
      // assembly.
      throw new Execution.LoadAssemblyException(path);
    }

    public static bool TryGetAssemblyPathByName(string name, out string path)
    {
      path = null;
      if (string.IsNullOrEmpty(name))
        return false;

      Assembly result;
      try
      {
        // Load by name uses the runtime's own probing; any failure, including a malformed name,
        // gives false.
        result = Assembly.Load(name);
      }
      catch
      {
        return false;
      }

      // Dynamic assemblies have no file on disk, so they are rejected along with a missing result
      // or location.
      if (result is not null && !result.IsDynamic && result.Location is not null)
      {
        path = result.Location;
        return true;
      }
      return false;
    }

    public static AssemblyName TryGetAssemblyName(string assmName)
    {
      // On .NET Framework the core library is named mscorlib, so only this one name is mapped; all
      // other names pass through unchanged.
      if (assmName == SYSTEM_PRIVATE_CORELIB && RhinoCode.TargetRuntime == TargetRuntime.NETFramework)
        assmName = MSCORELIB;

      return new AssemblyName(assmName);
    }

    public AssemblyPathSpec(string id, PackageVersionSpec version, string path) : base(id, version, path) { }
    public AssemblyPathSpec(PackageSpec packageSpec) : base(packageSpec) { }

    public override bool TryGetPath(out PackagePathSpec entry, Uri baseUri = null)
    {
      entry = null;
      if (TryGetPath(out string filePath, baseUri))
      {
        // The resolved entry keeps Id and Version, but its Location is the found file path.
        entry = new AssemblyPathSpec(Id, Version, filePath);
        return true;
      }
      return false;
    }

    public override bool TryGetPath(out string path, Uri baseUri = null)
    {
      // The Location is tried first as a file, directly or relative to baseUri; only after that is
      // the runtime asked for an assembly named by Id.
      if (TryGetFilePath(Location, out path, baseUri))
        return true;
      return TryGetAssemblyPathByName(Id, out path);
    }

    public Assembly LoadAssembly(Uri baseUri = null) => LoadAssembly(Location, baseUri);
    
    public bool TryLoadAssembly(Uri baseUri = null) => TryLoadAssembly(out var a, baseUri);

    public bool TryLoadAssembly(out Assembly assembly, Uri baseUri = null) => TryLoadAssembly(Location, out assembly, baseUri);
  }
}

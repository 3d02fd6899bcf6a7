using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Roslyn;
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Languages
{
  /// <summary>
  /// Provides extension methods for language libraries.
  /// </summary>
  public static class LanguageLibraryExtensions
  {
    /// <summary>
    /// Tries to compile the library and returns a reference to the compiled library.
    /// </summary>
    /// <param name="library"></param>
    /// <param name="context"></param>
    /// <param name="compiled"></param>
    /// <param name="diagnosis"></param>
    /// <returns></returns>
    public static bool TryCompile(this ICompiledLanguageLibrary library, LibraryBuildContext context, out CompileReference compiled, out Diagnosis diagnosis)
    {
      var dg = new List<Diagnostic>();

      diagnosis = null;
      compiled = null;

      try
      {
        compiled = library.Compile(context);
        return true;
      }
      catch (CompileException e)
      {
        diagnosis = e.Diagnosis;
        return false;
      }
      catch (Exception e)
      {
        RhinoCode.Logger.Error($"Error compiling library {library} | {e}");
        dg.Add(new Diagnostic("RLIB001", DiagnosticSeverity.Error, e.Message));
      }

      diagnosis = new Diagnosis(dg);
      return false;
    }

    /// <summary>
    /// Tries to archive the library and returns a reference to the archived library.
    /// </summary>
    /// <param name="library"></param>
    /// <param name="archivePath"></param>
    /// <param name="archive"></param>
    /// <returns></returns>
    public static bool TryArchive(this ILanguageLibrary library, string archivePath, out string archive)
    {
      archive = null;
      try
      {
        archive = library.Archive(archivePath);
        return true;
      }
      catch
      {
        return false;
      }
    }

    /// <summary>
    /// Compiles the C# library as an assembly, with references to other language libraries.
    /// </summary>
    /// <param name="library"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    public static CompileReference CompileCSharpLibrary(this ICompiledLanguageLibrary library, LibraryBuildContext context)
    {
      CompileReference reference;
      // Check if already staged
      if (RhinoCode.Stage.LanguageLibraries.TryFindStage(library, RhinoCode.TargetRuntime, context, out var staged))
        reference = staged;
      else
      {
        if (RhinoCode.Stage.LanguageLibraries.TryStage(library, RhinoCode.TargetRuntime, context, out var destination, out var assemblyDirectory))
        {
          // Stage the library
          assemblyDirectory.EnsureDirectory();
          var assemblyPath = Path.Combine(assemblyDirectory, library.Name + ".dll");

          var compilation = library.CreateCSharpLibraryCompilation(context);
          
          if (CSharpCompiler.TryCompile(compilation, out var assemblyStream, out var diagnosis))
          {
            File.WriteAllBytes(assemblyPath, assemblyStream.ToArray());
            reference = CompileReference.FromCompiledLanguageLibrary(library, assemblyPath);
          }
          else
          {
            // Unstage
            RhinoCode.Stage.LanguageLibraries.TryUnStage(library, RhinoCode.TargetRuntime, context);

            throw new CompileException(diagnosis);
          }
        }
        else
          throw new LanguageException("Error staging library");
      }

      return reference;
    }

    /// <summary>
    /// Creates the C# compilation request for a library.
    /// </summary>
    /// <param name="library"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    static CSharpCompileRequest CreateCSharpLibraryCompilation(this ICompiledLanguageLibrary library, LibraryBuildContext context)
    {
      var id = Guid.NewGuid();
      var guid = id.ToString().ToLower().Replace("-", string.Empty);
      var name = (library.Name + "_" + guid);
      var version = ProjectVersion.Next(0, 1).ToVersion();
      var sourceEntries = library.GetSources(context).Append(
        CSharpCompiler.CreateLibraryAssemblyInfo(id: id, name: name, version: version, sourceId: id, library: library).GetCompileSource());
      var references = library.GetReferences(context);

      return new CSharpCompileRequest(context, name, sourceEntries, references, null, true, false);
    }

    /// <summary>
    /// Archives the library and returns the path to the archive.
    /// </summary>
    /// <param name="library"></param>
    /// <param name="archivePath"></param>
    /// <returns></returns>
    static string Archive(this ILanguageLibrary library, string archivePath)
    {
      var cbase = library.Base.GetParentUri();
      var lasset = Path.Combine(archivePath, library.Name + ".zip");
      using (var mstream = new MemoryStream())
      {
        using (var archive = new ZipArchive(mstream, ZipArchiveMode.Create))
        {
          foreach (var code in library.GetCodes())
            AddZipEntry(archive, cbase, code);
        }

        File.WriteAllBytes(lasset, mstream.ToArray());
      }

      return lasset;
    }

    /// <summary>
    /// Adds an entry to the zip archive.
    /// </summary>
    /// <param name="archive"></param>
    /// <param name="baseUri"></param>
    /// <param name="entry"></param>
    static void AddZipEntry(ZipArchive archive, Uri baseUri, ICode entry)
    {
      var location = entry.Uri.ToPath();
      var uri = baseUri.GetRelativeUri(entry.Uri).ToString();

      using (var stream = archive.CreateEntry(uri).Open())
      {
        byte[] bytes;
        if (entry.HasText())
          bytes = Encoding.UTF8.GetBytes(entry.Text);
        else
          bytes = File.ReadAllBytes(location);

        stream.Write(bytes, 0, bytes.Length);
      }
    }
  }
}

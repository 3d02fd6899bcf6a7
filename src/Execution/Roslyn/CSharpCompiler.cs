/*
 * Compiles C# compile requests into an in-memory DLL with Roslyn and builds assembly-info sources
 * for compiled code. TryCompile parses each source with the request's language version and
 * defines, creates a library compilation over the request's metadata references, emits it with
 * embedded debug information and resources, and returns the diagnostics together with the success
 * flag. Compile wraps TryCompile and throws CompileException on failure. The two assembly-info
 * helpers extend CSharpAssemblyInfoBuilder with source identity attributes.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Emit;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Languages;

namespace Rhino.Runtime.Code.Execution.Roslyn
{
  public static class CSharpCompiler
  {
    public static MemoryStream Compile(CSharpCompileRequest cr)
    {
      if (TryCompile(cr, out var data, out var msd))
      {
        return data;
      }

      // The exception carries the diagnosis from the failed emit, including all its messages.
      throw new CompileException(msd);
    }

    public static bool TryCompile(CSharpCompileRequest cr, out MemoryStream assemblyData,
      out Diagnosis diagnosis)
    {
      var csharpCompilation = CreateCSharpCompilation(cr);

      // The embedded format writes the portable PDB inside the DLL, so no separate symbol stream
      // is passed to Emit.
      var emitOptions = new EmitOptions(
        debugInformationFormat: DebugInformationFormat.Embedded);

      var dllStream = new MemoryStream();
      using (var pdbStream = new MemoryStream())
      {
        // Each resource is marked public, and Roslyn reads its stream through the callback while
        // emitting.
        var resources = cr.Resources
          .Select(r => new ResourceDescription(r.Name, () => r.Stream, true));

        var emitResult = csharpCompilation.Emit(
            dllStream, null, null, null, resources,
            options: emitOptions);

        diagnosis = new Diagnosis(
            emitResult.Diagnostics.Select(d => new Rhino.Runtime.Code.Diagnostics.Diagnostic(d)));

        // Rewinds the stream so callers read the assembly from the start; a zero-length stream
        // yields null, while a non-empty one is returned whether or not emit succeeded.
        dllStream.Seek(0, SeekOrigin.Begin);
        assemblyData = (dllStream.Length > 0) ? dllStream : null;

        return emitResult.Success;
      }
    }

    /// <summary>
    /// Compiled-code assemblies get a SourceIdentityAttribute linking them to their source id; the
    /// added using lets that attribute name resolve.
    /// </summary>
    public static CSharpAssemblyInfoBuilder CreateCodeAssemblyInfo(
      System.Guid id
      , string name
      , System.Version version
      , System.Guid sourceId)
    {
      var attributeInfoFile = new CSharpAssemblyInfoBuilder(id, name, version);
      attributeInfoFile.AppendUsing(
          $"using Rhino.Runtime.Code.Execution;");
      attributeInfoFile.Append(
          $"[assembly: SourceIdentityAttribute(\"{sourceId}\")]");

      return attributeInfoFile;
    }

    public static CSharpAssemblyInfoBuilder CreateLibraryAssemblyInfo(
      System.Guid id
      , string name
      , System.Version version
      , System.Guid sourceId
      , ICompiledLanguageLibrary library)
    {
      var attributeInfoFile = new CSharpAssemblyInfoBuilder(id, name, version);
      attributeInfoFile.AppendUsing(
          $"using Rhino.Runtime.Code.Execution;");
      attributeInfoFile.Append(
          $"[assembly: SourceIdentityAttribute(\"{sourceId}\")]");
      // Library assemblies also record the library's name beside the source identity.
      attributeInfoFile.Append(
          $"[assembly: SourceNameAttribute(\"{library.Name}\")]");

      return attributeInfoFile;
    }

    private static CSharpCompilation CreateCSharpCompilation(CSharpCompileRequest cr)
    {
      var parseOptions = CSharpParseOptions.Default
        .WithLanguageVersion(cr.LangVersion)
        .WithPreprocessorSymbols(cr.Defines);

      var trees = new List<SyntaxTree>();
      foreach (var source in cr.Sources)
      {
        var tree = CSharpSyntaxTree.ParseText(
          text: source.Text,
          options: parseOptions,
          path: source.Path,
          encoding: Encoding.UTF8);
        trees.Add(tree);
      }

      // Optimization is on only when the request allows it and the build kind is Release; Debug,
      // Profile and any other kind compile unoptimized.
      OptimizationLevel optimizationLevel = 
        (cr.AllowOptimize && (cr.Kind == BuildKind.Release))
          ? OptimizationLevel.Release
          : OptimizationLevel.Debug;
      
      // The Debug level given here is replaced by WithOptimizationLevel below; overflow checks
      // make integer overflow throw at run time.
      var compilationOptions = new CSharpCompilationOptions(
          outputKind: OutputKind.DynamicallyLinkedLibrary,
          optimizationLevel: OptimizationLevel.Debug
          )
        .WithOverflowChecks(true)
        .WithPlatform(Microsoft.CodeAnalysis.Platform.AnyCpu)
        .WithOptimizationLevel(optimizationLevel)
        .WithAllowUnsafe(cr.AllowUnsafe);

      return CSharpCompilation.Create(cr.AssemblyName, trees,
          cr.BuildMetaRefs(), compilationOptions);
    }
  }
}

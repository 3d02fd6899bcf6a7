/*
 * Compiles Visual Basic compile requests into an in-memory DLL in the same shape as the C#
 * compiler. TryCompile parses each source with the request's version and symbol pairs, builds a
 * library compilation over the request's metadata references and emits it with its resources,
 * returning the diagnostics and the success flag; Compile throws CompileException when that fails.
 */
using System.Collections.Generic;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using System.Linq;
using System.Text;
using Microsoft.CodeAnalysis.Emit;
using Rhino.Runtime.Code.Diagnostics;
using System.IO;
using Rhino.Runtime.Code.Languages;

namespace Rhino.Runtime.Code.Execution.Roslyn
{
  public static class VBCompiler
  {
    public static MemoryStream Compile(VBCompileRequest cr)
    {
      if (TryCompile(cr, out var data, out var msd))
      {
        return data;
      }

      throw new CompileException(msd);
    }

    public static bool TryCompile(VBCompileRequest cr, out MemoryStream assemblyData,
      out Diagnosis diagnosis)
    {
      var csharpCompilation = CreateVisualBasicCompilation(cr);

      // Default emit options, so unlike the C# path no embedded debug information is requested.
      var emitOptions = new EmitOptions();

      var dllStream = new MemoryStream();
      using (var pdbStream = new MemoryStream())    
      {
        var resources = cr.Resources
          .Select(r => new ResourceDescription(r.Name, () => r.Stream, true));

        var emitResult = csharpCompilation.Emit(
            dllStream, null, null, null, resources,
            options: emitOptions);

        diagnosis = new Diagnosis(
            emitResult.Diagnostics.Select(d => new Rhino.Runtime.Code.Diagnostics.Diagnostic(d)));

        // Rewound for reading; a zero-length stream is reported as null.
        dllStream.Seek(0, SeekOrigin.Begin);
        assemblyData = (dllStream.Length > 0) ? dllStream : null;

        return emitResult.Success;
      }
    }

    private static VisualBasicCompilation CreateVisualBasicCompilation(VBCompileRequest cr)
    {
      var parseOptions = VisualBasicParseOptions.Default
        .WithLanguageVersion(cr.LangVersion)
        .WithPreprocessorSymbols(cr.Defines);

      var trees = new List<SyntaxTree>();
      foreach (var source in cr.Sources)
      {
        var t = VisualBasicSyntaxTree.ParseText(
          text: source.Text,
          options: parseOptions,
          path: source.Path,
          encoding: Encoding.UTF8);
        trees.Add(t);
      }
      
      // Unlike the C# path, optimization ignores AllowOptimize and is Debug only for
      // BuildKind.Debug, so Release and Profile builds are both optimized; overflow checks are on
      // as in C#.
      var compilationOptions = new VisualBasicCompilationOptions(
        outputKind: OutputKind.DynamicallyLinkedLibrary,
        globalImports: null,
        rootNamespace: null,
        assemblyIdentityComparer: null)
        .WithOverflowChecks(true)
        .WithPlatform(Microsoft.CodeAnalysis.Platform.AnyCpu)
        .WithOptimizationLevel(
          cr.Kind == BuildKind.Debug
            ? OptimizationLevel.Debug
            : OptimizationLevel.Release);

      return VisualBasicCompilation.Create(cr.AssemblyName, trees,
          cr.BuildMetaRefs(), compilationOptions);
    }
  }
}

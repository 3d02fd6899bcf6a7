/*
 * A compile request for C# that sets the base's version type to Roslyn's C# LanguageVersion and
 * adds preprocessor symbols and an unsafe-code flag. Both constructors take the build kind and
 * compile guards from BuildOptions; the first pins the language to C# 9 and the second takes it
 * from the caller.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis.CSharp;

namespace Rhino.Runtime.Code.Execution.Roslyn
{
  public class CSharpCompileRequest
    : CompileRequest<LanguageVersion>
  {
    /// <summary>
    /// Preprocessor symbols used
    /// on c# compiling
    /// </summary>
    public ICollection<string> Defines { get; set; }
    /// <summary>
    /// Both constructors overwrite this, so the value comes from the allowUnsafe argument, which
    /// defaults to false.
    /// </summary>
    public bool AllowUnsafe { get; } = true;

    #region Construction
    
    public CSharpCompileRequest(
        BuildOptions buildOptions,
        string assemblyName,
        IEnumerable<CompileSource> sources,
        IEnumerable<CompileReference> references = null,
        IEnumerable<CompileResource> resources = null,
        bool allowOptimize = true,
        bool allowUnsafe = false)
        :base(LanguageVersion.CSharp9,
          assemblyName,
          sources,
          references,
          resources,
          buildOptions.BuildKind,
          allowOptimize)
    {
      AllowUnsafe = allowUnsafe;
      // Only each guard's identifier becomes a define, since C# symbols carry no value; the
      // HashSet drops duplicate identifiers.
      Defines = new HashSet<string>(buildOptions.CompileGuards.Select(c => c.Identifier));
    }

    public CSharpCompileRequest(
        BuildOptions buildOptions,
        LanguageVersion langVersion,
        string assemblyName,
        IEnumerable<CompileSource> sources,
        IEnumerable<CompileReference> references = null,
        IEnumerable<CompileResource> resources = null,
        bool allowOptimize = true,
        bool allowUnsafe = false)
        :base(langVersion,
          assemblyName,
          sources,
          references,
          resources,
          buildOptions.BuildKind,
          allowOptimize)
    {
      AllowUnsafe = allowUnsafe;
      // Same define building as the first constructor, so both overloads yield identical symbols
      // for the same options.
      Defines = new HashSet<string>(buildOptions.CompileGuards.Select(c => c.Identifier));
    }
    #endregion
  }
}

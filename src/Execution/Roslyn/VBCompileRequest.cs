/*
 * A compile request for Visual Basic that sets the base's version type to Roslyn's VB
 * LanguageVersion and turns compile guards into preprocessor symbols. The first constructor uses
 * VB 16.9 and the second takes the version from the caller; both read the build kind from
 * BuildOptions.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis.VisualBasic;

namespace Rhino.Runtime.Code.Execution.Roslyn
{
  public sealed class VBCompileRequest : CompileRequest<LanguageVersion>
  {
    /// <summary>
    /// Preprocessor symbols used
    /// on visual basic compiling
    /// </summary>
    public ICollection<KeyValuePair<string, object>> Defines { get; set; }

    #region Construction
    
    public VBCompileRequest(
        BuildOptions buildOptions,
        string assemblyName,
        IEnumerable<CompileSource> sources,
        IEnumerable<CompileReference> references = null,
        IEnumerable<CompileResource> resources = null,
        bool allowOptimize = true)
        :base(LanguageVersion.VisualBasic16_9,
          assemblyName,
          sources,
          references,
          resources,
          buildOptions.BuildKind,
          allowOptimize)
    {
      // VB symbols carry values, so each guard becomes an identifier-value pair; the HashSet drops
      // only pairs equal in both key and value, so one identifier with two values stays twice.
      Defines = new HashSet<KeyValuePair<string, object>>(
        buildOptions.CompileGuards.Select(g => new KeyValuePair<string, object>(g.Identifier, g.Value)));
    }

    public VBCompileRequest(
        BuildOptions buildOptions,
        LanguageVersion langVersion,
        string assemblyName,
        IEnumerable<CompileSource> sources,
        IEnumerable<CompileReference> references = null,
        IEnumerable<CompileResource> resources = null,
        bool allowOptimize = true)
        :base(langVersion,
          assemblyName,
          sources,
          references,
          resources,
          buildOptions.BuildKind,
          allowOptimize)
    {
      // Same symbol building as the first constructor, so both overloads yield identical defines
      // for the same options.
      Defines = new HashSet<KeyValuePair<string, object>>(
        buildOptions.CompileGuards.Select(g => new KeyValuePair<string, object>(g.Identifier, g.Value)));
    }

    #endregion
  }
}

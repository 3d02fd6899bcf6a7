/*
 * Holds the inputs for one Roslyn compilation, generic over the language's version type. The
 * constructor copies the sequences into arrays, so later changes to the caller's collections are
 * not seen, and null references or resources become empty arrays. BuildMetaRefs turns the
 * references into Roslyn metadata references on demand.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;

namespace Rhino.Runtime.Code.Execution.Roslyn
{
  public abstract class CompileRequest<TLanguageVersion>
  {
    #region Properties

    public bool AllowOptimize { get; } = true;

    public TLanguageVersion LangVersion { get; }
    
    public string AssemblyName { get; }
    
    public CompileSource[] Sources { get; }

    public CompileReference[] References { get; }

    public CompileResource[] Resources { get; }

    public BuildKind Kind { get; }

    #endregion

    #region Construction

    protected CompileRequest(
        TLanguageVersion langVersion,
        string assemblyName,
        IEnumerable<CompileSource> sources,
        IEnumerable<CompileReference> references,
        IEnumerable<CompileResource> resources,
        BuildKind buildKind,
        bool allowOptimize)
    {
      LangVersion = langVersion;
      AssemblyName = assemblyName;
      // Sources has no null fallback, so a null sources argument throws here.
      Sources = sources.ToArray();
      // References are de-duplicated with ToHashSet, using CompileReference equality, before being
      // copied.
      References = (references is null)
        ? (new CompileReference[] { })
        : references.ToHashSet().ToArray();
      Resources = (resources is null) ? (new CompileResource[] { }) : resources.ToArray();
      Kind = buildKind;
      AllowOptimize = allowOptimize;
    }

    #endregion

    /// <summary>
    /// Lazily yields only the references that can produce metadata; the rest are skipped silently,
    /// and each enumeration tries the conversion again.
    /// </summary>
    public IEnumerable<MetadataReference> BuildMetaRefs()
    {
      foreach(var cr in this.References)
      {
        if (cr.TryCreateMetadataReference(out var result))
        {
          yield return result;
        }
      }
    }
  }
}

/*
 * Wraps a library stored at a base URI that is handed out as it is rather than compiled. The
 * constructor turns the base URI into one CompileReference, and TryBuild, Build, TryDeploy and
 * Deploy as written all return that same reference. TryBuild goes through the virtual TryDeploy
 * and Build goes through Deploy, so a subclass that overrides the deploy pair changes both build
 * paths.
 */
using System;
using System.Linq;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Languages
{
  /// <summary>
  /// Represents language that cannot be compiled but instead is directly deployed from storage
  /// </summary>
  public abstract class DeployedLibrary : LanguageLibrary, IDeployedLanguageLibrary
  {
    protected readonly TargetRuntime m_runtime;
    protected readonly CompileReference m_reference;

    protected DeployedLibrary(LanguageSpec languageSpec, LanguageSpec filterlanguageSpec, Uri baseUri, bool runtimeSpecific)
      : base(languageSpec, filterlanguageSpec, baseUri)
    {
      // Runtime-specific libraries record the current target runtime; all others are tagged as
      // matching any runtime.
      m_runtime = runtimeSpecific ? RhinoCode.TargetRuntime : TargetRuntime.Any;
      m_reference = CompileReference.FromPath(baseUri);
    }

    public override bool TryBuild(LibraryBuildContext context, out CompileReference reference, out Diagnosis diagnosis)
    {
      reference = null;
      if (TryDeploy(context, out var compiled, out diagnosis))
      {
        reference = compiled;
        return true;
      }

      return false;
    }

    public override CompileReference Build(LibraryBuildContext context) => Deploy(context);
    public virtual bool TryDeploy(LibraryBuildContext context, out CompileReference deployed, out Diagnosis diagnosis)
    {
      deployed = m_reference;
      diagnosis = null;
      return true;
    }
    public virtual CompileReference Deploy(LibraryBuildContext context) => m_reference;
  }
}

/*
 * Source library whose build step is a deployment, supplied by subclasses through the abstract
 * Deploy. Build calls Deploy directly and lets its exceptions escape. TryBuild instead goes
 * through TryDeploy, which catches any exception, logs it, and reports it as a single RLIB001
 * error diagnosis. Both constructors record the target runtime the same way.
 */
using System;
using System.Collections.Generic;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Languages
{
  /// <summary>
  /// Represents source library that cannot be compiled but instead is deployed as a consumed asset.
  /// </summary>
  public abstract class DeployedSourceLibrary : LanguageSourceLibrary, IDeployedLanguageLibrary
  {
    /// <summary>
    /// Holds the current target runtime when the library was created as runtime specific, otherwise
    /// TargetRuntime.Any.
    /// </summary>
    protected TargetRuntime m_runtime;

    /// <summary>
    /// Deploy and/or Consume the library and return a reference to the consumed library
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    public abstract CompileReference Deploy(LibraryBuildContext context);

    /// <inheritdoc />
    protected DeployedSourceLibrary(LanguageSpec languageSpec, string name, bool runtimeSpecific)
      : base(languageSpec, name)
    {
      m_runtime = runtimeSpecific ? RhinoCode.TargetRuntime : TargetRuntime.Any;
    }

    /// <inheritdoc />
    protected DeployedSourceLibrary(LanguageSpec languageSpec, LanguageSpec filterlanguageSpec, ILanguageLibrary library, bool runtimeSpecific)
      : base(languageSpec, filterlanguageSpec, library)
    {
      m_runtime = runtimeSpecific ? RhinoCode.TargetRuntime : TargetRuntime.Any;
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
      var dg = new List<Diagnostic>();

      deployed = null;
      diagnosis = null;

      // Deploy the library
      try
      {
        // On success the diagnosis stays null. On failure it holds one diagnostic carrying only
        // the exception message, while the full exception text goes to the log.
        deployed = Deploy(context);
        return true;
      }
      catch (Exception e)
      {
        RhinoCode.Logger.Error($"Error deploying library {this} | {e}");
        dg.Add(new Diagnostic("RLIB001", DiagnosticSeverity.Error, e.Message));
      }

      diagnosis = new Diagnosis(dg);
      return false;
    }
  }
}

/*
 * Base class for code inspectors. An inspector can override a package request and is called before
 * a code run, after it, and when it throws. A static registry is created on the first Register
 * call and holds at most one inspector per process; a second registration throws
 * InspectorException.
 */
using System;
using System.Linq;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Inspection;

#nullable enable

namespace Rhino.Runtime.Code.Inspection;

public abstract class Inspector : IInspector
{
  #region Statics

  private static InspectorRegistry? s_inspectors;

  /// <summary>
  /// Returns null until the first Register call creates the registry.
  /// </summary>
  public static IInspectorRegistry Inspectors
  {
    get
    {
      return s_inspectors!;
    }
  }

  public static void Register(Inspector inspector)
  {
    s_inspectors ??= new InspectorRegistry();
    // The registry is checked before adding, so the limit holds even when the same inspector is
    // registered twice.
    if (s_inspectors.Query().Any())
    {
      throw new InspectorException($"Currently only one inspector can be registered for each process");
    }

    s_inspectors.Register(inspector);
  }

  #endregion


  #region Construction

  protected Inspector(InspectorIdentity id)
  {
    Id = id;
  }

  #endregion


  #region Members

  public InspectorIdentity Id { get; }

  public abstract bool InspectPackage(PackageSpec spec, out PackageSpec? overrideSpec);

  public abstract bool InspectBefore(Code code, RunContext context);

  public abstract void InspectAfter(Code code, RunContext context);

  public abstract void InspectException(Code code, RunContext context, Exception ex);

  #endregion
}

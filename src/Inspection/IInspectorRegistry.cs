/*
 * Code.Run reaches the registered inspectors through Inspector.Inspectors. It skips the run when
 * InspectBefore returns false, calls InspectAfter after a run succeeds, and calls InspectException
 * before rethrowing a failure.
 */
using System;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Inspection
{
    public interface IInspectorRegistry
    {
        bool InspectPackage(PackageSpec spec, out PackageSpec overrideSpec);

        bool InspectBefore(Code code, RunContext context);
        void InspectAfter(Code code, RunContext context);
        void InspectException(Code code, RunContext context, Exception ex);
    }
}

/*
 * Wraps an execution variable as a debug expression result. When no expression is given, the
 * variable's identifier becomes the expression, and the variable's CanExpand flag becomes the
 * result's. Expand wraps each child variable the same way, or returns an empty array when the
 * variable cannot expand.
 */
using System;
using System.Linq;

namespace Rhino.Runtime.Code.Execution.Debugging
{
    public sealed class DebugExpressionExecVariableResult
    : DebugExpressionResult<DebugExpressionExecVariableResult, ExecVariable>
    {
        public DebugExpressionExecVariableResult(ExecVariable variable)
        : base(new DebugExpression(variable.Id.Identifier), variable, variable.CanExpand) { }
        public DebugExpressionExecVariableResult(DebugExpression expression, ExecVariable variable)
        : base(expression, variable, variable.CanExpand) { }

        public override DebugExpressionExecVariableResult[] Expand()
        {
            if (Result.CanExpand) return Result.Expand().Select(v => new DebugExpressionExecVariableResult(v)).ToArray();
            else return Array.Empty<DebugExpressionExecVariableResult>();
        }
    }
}

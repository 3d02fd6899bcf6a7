/*
 * The evaluated result of a watched expression, which can be expanded into child results when
 * CanExpand is true.
 */
using System;
using Rhino.Runtime.Code.Execution.Debugging;

namespace Rhino.Runtime.Code.Execution.Debugging
{
    public interface IDebugExpressionResult : IEquatable<IDebugExpressionResult>
    {
        DebugExpression Expression { get; }
        object Result { get; }

        bool CanExpand { get; }
        IDebugExpressionResult[] Expand();
    }
}

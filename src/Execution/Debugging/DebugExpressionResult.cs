/*
 * Serves as the base that pairs a debug expression with its evaluated result. The self-referencing
 * type parameter lets Expand return arrays of the concrete subclass, while the interface sees
 * IDebugExpressionResult. Both the expression and the result are required. Two results are equal
 * when their expressions are equal and their result objects are equal by the result's own Equals.
 */
using System;
using System.Collections.Generic;

namespace Rhino.Runtime.Code.Execution.Debugging
{
    public abstract class DebugExpressionResult<TDebugExpressionResult, TResult>
    : IDebugExpressionResult, IEquatable<IDebugExpressionResult>
    where TDebugExpressionResult : DebugExpressionResult<TDebugExpressionResult, TResult>
    {
        public DebugExpression Expression { get; }
        object IDebugExpressionResult.Result => Result;
        public TResult Result { get; }

        public bool CanExpand { get; }
        public abstract TDebugExpressionResult[] Expand();

        protected DebugExpressionResult(DebugExpression expression, TResult result, bool canExpand)
        {
            if (expression is null) throw new ArgumentNullException(nameof(expression));
            // For reference types this rejects null; for value types it also rejects the default
            // value, for example 0 for an int result.
            if (EqualityComparer<TResult>.Default.Equals(result, default(TResult))) throw new ArgumentNullException(nameof(result));

            Expression = expression;
            Result = result;
            CanExpand = canExpand;
        }

        public static bool operator !=(DebugExpressionResult<TDebugExpressionResult, TResult> left, DebugExpressionResult<TDebugExpressionResult, TResult> right) => !(left == right);
        public static bool operator ==(DebugExpressionResult<TDebugExpressionResult, TResult> left, DebugExpressionResult<TDebugExpressionResult, TResult> right)
        {
            if (left is null) return right is null;
            return left.Equals(right);
        }

        #region IDebugExpressionResult
        IDebugExpressionResult[] IDebugExpressionResult.Expand() => Expand();

        public virtual bool Equals(IDebugExpressionResult other)
        {
            if (other == null) return false;
            // This side's result is never null or default, so a null result on the other side can
            // never be equal.
            if (other.Result is null) return false;
            if (Expression.Equals(other.Expression)) return Result.Equals(other.Result);
            return false;
        }
        #endregion

        #region Object
        public override bool Equals(object obj) => Equals(obj as IDebugExpressionResult);
        /// <summary>
        /// Hashing on the expression alone stays consistent with Equals, which requires equal
        /// expressions first.
        /// </summary>
        public override int GetHashCode() => Expression.GetHashCode();
        #endregion
    }
}

/*
 * Holds the text of a watch expression with value equality: two expressions are equal when their
 * strings match ordinally, and == treats two nulls as equal. The shared Empty instance holds an
 * empty string, which the public constructor refuses.
 */
using System;

using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Execution.Debugging
{
    public sealed class DebugExpression : IEquatable<DebugExpression>, ISerializable
    {
        public string ExpressionString { get; private set; } = string.Empty;

        public static DebugExpression Empty { get; } = new DebugExpression();

        private DebugExpression() { }
        public DebugExpression(string expression)
        {
            // Both null and empty text raise ArgumentNullException.
            if(string.IsNullOrEmpty(expression))
                throw new ArgumentNullException(nameof(expression));

            this.ExpressionString = expression;
        }

        public static bool operator !=(DebugExpression left, DebugExpression right) => !(left == right);
        public static bool operator ==(DebugExpression left, DebugExpression right)
        {
            if (left is null) return right is null;
            return left.Equals(right);
        }

        public bool Equals(DebugExpression other)
        {
            if (other is null) return false;
            // ExpressionString is never null here, since both the initializer and the constructor
            // guard against it.
            return ExpressionString.Equals(other.ExpressionString);
        }
        public override bool Equals(object obj) => Equals(obj as DebugExpression);
        public override int GetHashCode() => ExpressionString.GetHashCode();

        #region ISerializable
        /// <summary>
        /// Read overwrites the text in place on an existing instance, and a missing value is left
        /// to the reader's ReadString behaviour.
        /// </summary>
        public void Read(IReader reader) => ExpressionString = reader.ReadString("expression");
        public void Write(IWriter writer) => writer.WriteString("expression", ExpressionString);
        #endregion
    }
}

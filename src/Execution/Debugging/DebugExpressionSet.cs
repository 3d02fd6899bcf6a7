/*
 * Keeps a concurrent set of watch expressions that raises Changed on base change notifications and
 * after Set replaces the contents through Reset. Read and Write do nothing, so the expressions are
 * not stored through serialization.
 */
using System.Collections.Generic;

using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Execution.Debugging
{

    public sealed class DebugExpressionSet : ConcurrentHashSet<DebugExpression>, ISerializable
    {
        public event DebugExpressionSetChangedEventHandler Changed;

        [DataConstructor]
        public DebugExpressionSet() : base() { }

        #region Constructors

            public DebugExpressionSet(IEnumerable<DebugExpression> expressions)
            : base(expressions) { }

        #endregion

        public void Set(IEnumerable<DebugExpression> expressions)
        {
            Reset(expressions);
            Changed?.Invoke(this);
        }

        protected override void OnHashSetChanged()
        {
            base.OnHashSetChanged();
            Changed?.Invoke(this);
        }

        public void Read(IReader reader)
        {
        }
        public void Write(IWriter writer)
        {
        }
    }
}


/*
 * Provides a run group whose End steps finish a debug session on its code. The given context is
 * cast to DebugContext, so a context of another run type throws InvalidCastException.
 */
namespace Rhino.Runtime.Code.Execution.Debugging
{
    public class DebugGroup : RunGroup
    {
        public DebugGroup(Code code) : base(code) { }
        public DebugGroup(Code code, DebugContext context) : base(code, context) { }

        #region Group Debug

        protected override void End(RunContext context)
        {
            Code.EndDebug((DebugContext)context);
        }
        protected override void End()
        {
            Code.EndDebug();
        }

        #endregion
    }
}

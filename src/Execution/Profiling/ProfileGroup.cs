/*
 * A run group whose end step closes profiling on its code: both End overrides call
 * Code.EndProfile, passing the context along when one is given.
 */
namespace Rhino.Runtime.Code.Execution.Profiling
{
  public class ProfileGroup : RunGroup
  {
    #region Construction

    public ProfileGroup(Code code) : base(code)
    {}

    public ProfileGroup(Code code, ProfileContext context) : base(code, context)
    { }

    #endregion

    #region RunGroup overrides

    protected override void End(RunContext context)
    {
      // The cast throws InvalidCastException if the group is ended with a context that is not a
      // ProfileContext.
      Code.EndProfile((ProfileContext)context);
    }

    protected override void End()
    {
      Code.EndProfile();
    }

    #endregion
  }
}

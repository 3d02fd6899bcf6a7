/*
 * A run context fixed to the profile build kind: each of the three constructors forwards its name,
 * its identity or neither, plus the two stream flags, to the RunContext base with
 * BuildKind.Profile.
 */
namespace Rhino.Runtime.Code.Execution.Profiling
{
  public class ProfileContext : RunContext
  {
    #region Construction

    public ProfileContext(
      bool defaultOutputStream = false,
      bool defaultErrorStream = false)
      : base(BuildKind.Profile, defaultOutputStream, defaultErrorStream)
    { }

    public ProfileContext(
      string name,
      bool defaultOutputStream = false,
      bool defaultErrorStream = false)
      : base(BuildKind.Profile, name, defaultOutputStream, defaultErrorStream)
    { }

    public ProfileContext(
      ContextIdentity contextId,
      bool defaultOutputStream = false,
      bool defaultErrorStream = false)
      : base(BuildKind.Profile, contextId, defaultOutputStream, defaultErrorStream)
    { }

    #endregion
  }
}

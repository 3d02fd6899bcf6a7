using System.Collections.Generic;

namespace Rhino.Runtime.Code.Execution.Profiling
{
  /// <summary>
  /// Defines a data recorder for profiling. This is meant to be built upon loosely following
  /// a state machine model. One must initiate a recording session by calling `Begin` and then
  /// record. Once done, one must end the recording session by calling `End`. This generally
  /// works on a single run.
  ///
  /// The model is designed to work as a recorder - there is no wrong usage of calling Record
  /// before Begin. Although results are not discarded in such case, one must be careful of data
  /// consistency when calling `Begin` multiple times without calling `End`, for example.
  /// </summary>
  public abstract class ProfilerData 
    : IProfileDataStream
  {
    #region Stream

    public abstract void Begin();

    public abstract void BeginContext(ContextIdentity context);

    public abstract void BeginContextGroup(ContextIdentity context);

    public abstract void Trace(ExecFrame frame);

    public abstract void EndContext(ContextIdentity context);

    public abstract void End();

    public abstract void Reset();

    #endregion

    #region Data

    public abstract int GetRunCount();

    public abstract ContextIdentity GetLastContext();

    public abstract ContextIdentity GetLastContext(int run);

    public abstract IEnumerable<ContextIdentity> GetContexts(int run);

    #endregion
  }
}

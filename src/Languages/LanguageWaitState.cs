/*
 * Abstract language state that subclasses complete by implementing Wait and two Clear overloads,
 * one of which takes a TResult.
 */
namespace Rhino.Runtime.Code.Languages
{
  public abstract class LanguageWaitState<TResult> : LanguageState, ILanguageWaitState
  {
    public abstract bool Wait();

    public abstract void Clear();

    public abstract void Clear(TResult result);

    public LanguageWaitState(float progress, string message) : base(progress, message)
    {
    }
  }
}

/*
 * Abstract wait state whose result type is bool; progress and message pass straight to the base.
 */
namespace Rhino.Runtime.Code.Languages
{
  public abstract class LanguageWaitQuestionState : LanguageWaitState<bool>
  {
    public LanguageWaitQuestionState(float progress, string message) : base(progress, message)
    {
    }
  }
}

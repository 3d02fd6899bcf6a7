/*
 * A language state fixed at full progress, 1, carrying only a message.
 */
namespace Rhino.Runtime.Code.Languages
{
  public class LanguageReadyState : LanguageState
  {
    public LanguageReadyState(string message)
      : base(1f, message)
    {
    }
  }
}

/*
 * Event data carrying the language state in force before a change; the new state is not part of
 * it.
 */
using System;

namespace Rhino.Runtime.Code.Languages
{
  public class LanguageStatusChangedEventArgs : EventArgs
  {
    public ILanguageState PreviousState { get; }

    public LanguageStatusChangedEventArgs(ILanguageState prevStatus)
    {
      PreviousState = prevStatus;
    }
  }
}

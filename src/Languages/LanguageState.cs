/*
 * Language status with a progress value, a message and its own diagnostics list.
 */
using Rhino.Runtime.Code.Diagnostics;
using System.Collections.Generic;

namespace Rhino.Runtime.Code.Languages
{
  public class LanguageState : ILanguageState
  {
    public string Message { get; }

    public float Progress { get; } = 1f;

    public IList<Diagnostic> Diagnostics { get; } = new List<Diagnostic>();

    public LanguageState(float progress, string message)
    {
      Progress = progress;
      // A null message is stored as an empty string.
      Message = message ?? string.Empty;
    }
  }
}

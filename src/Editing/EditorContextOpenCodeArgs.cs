/*
 * Immutable event data carrying the Template for a request to open code in an editor, set once by
 * the constructor.
 */
using System;

namespace Rhino.Runtime.Code.Editing
{
  /// <summary>Event data for requests to open code files in an editor.</summary>
  public sealed class EditorContextOpenCodeArgs : EventArgs
  {
    /// <summary>Template of the requested code file.</summary>
    public Template Template { get; }

    /// <summary>Initializes new event data.</summary>
    public EditorContextOpenCodeArgs(Template template)
    {
      Template = template;
    }
  }
}

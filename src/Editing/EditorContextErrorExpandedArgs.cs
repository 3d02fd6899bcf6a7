/*
 * Immutable event data pairing the position in a code editor where a diagnostic is expanded with
 * its message text. Both values are set once by the constructor and cannot change afterwards.
 */
using System;
using Rhino.Runtime.Code.Text;

namespace Rhino.Runtime.Code.Editing
{
  /// <summary>
  ///   <para>Event data for displaying underlying diagnostics in a code editor.</para>
  /// </summary>
  public sealed class EditorContextErrorExpandedArgs : EventArgs
  {
    /// <summary>Position in the code editor where the diagnostic is expanded.</summary>
    public TextPosition Position { get; }

    /// <summary>Diagnostic message of the underlying expanded code file.</summary>
    public string Message { get; }

    /// <summary>Initializes new event data.</summary>
    public EditorContextErrorExpandedArgs(TextPosition position, string message)
    {
      Position = position;
      Message = message;
    }

  }
}

/*
 * Immutable event data giving the text range and the X and Y position at which a code editor's
 * context menu opens. All three values are set once by the constructor and cannot change
 * afterwards.
 */
using System;
using Rhino.Runtime.Code.Text;

namespace Rhino.Runtime.Code.Editing
{
  /// <summary>Event data for a context menu opened in a code editor.</summary>
  public sealed class EditorContextMenuEventArgs : EventArgs
  {
    /// <summary>Range within code editor where the context menu is opened.</summary>
    public TextRange Range { get; }

    /// <summary>X-coordinate for the opened context menu.</summary>
    public int X { get; }

    /// <summary>Y-coordinate for the opened context menu.</summary>
    public int Y { get; }
    
    /// <summary>Initializes new event data.</summary>
    public EditorContextMenuEventArgs(TextRange range, int x, int y)
    {
      Range = range;
      X = x;
      Y = y;
    }
  }
}

/*
 * Carries an error's id, source and exception to handlers of Platform.Errored; all three are fixed
 * at construction and none is checked.
 */
using System;

namespace Rhino.Runtime.Code.Platform {
  public sealed class PlatfromErrorArgs : EventArgs {
    public string Id { get; private set; }
    public PlatfromErrorSource Source { get; private set; }
    public Exception Exception { get; private set; }

    public PlatfromErrorArgs(string id, PlatfromErrorSource source, Exception exception) {
      Id = id;
      Source = source;
      Exception = exception;
    }
  }
}

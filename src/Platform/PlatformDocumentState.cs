/*
 * Pairs a document with the opaque handle from a begun context, so that the context can later be
 * ended through that same document.
 */
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Platform {
  public class PlatformDocumentState {
    #region Members

    public IPlatformDocument Document { get; protected set; }
    public object Handle { get; protected set; }

    #endregion Member Resolution

    protected PlatformDocumentState() : base() { }

    public PlatformDocumentState(IPlatformDocument doc, object stateHandle)
      : base() {
      Document = doc;
      Handle = stateHandle;
    }

    /// <summary>
    /// Passes itself back so the document receives the handle it produced; Document must be set
    /// first.
    /// </summary>
    public bool TryEndContext(ContextIdentity id) {
      return Document.TryEndContext(id, this);
    }
  }
}

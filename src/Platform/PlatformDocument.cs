using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Platform {
  /// <summary>
  /// Represents an open document within scripting platforms
  /// and provides means to access editor, compilation and
  /// other related functionality.
  /// </summary>
  public abstract class PlatformDocument : IPlatformDocument {
    protected PlatformDocument() : base() { }

    /// <summary>
    /// The title of the document, which should be safe to
    /// display in an accessible spot on the UX.
    /// </summary>
    public abstract string Title { get; }

    /// <summary>
    /// The location where the document is located, which tends
    /// to be in a path format, with a protocol header.
    /// </summary>
    public abstract string Location { get; }

    /// <summary>
    /// Tries to prepare explicit visibility in a viewport that is able to
    /// handle this next context. Good examples are pops, docks, etc....
    /// In some cases, a viewport would be detected as the only viewport
    /// able to handle this, and must show before-hand.
    /// </summary>
    public abstract bool TryBeginContext(ContextIdentity id, out PlatformDocumentState docState);

    public abstract bool TryEndContext(ContextIdentity id, PlatformDocumentState docState);

    /// <summary>
    /// Retrieves the current, active viewport.
    /// </summary>
    public abstract IDocumentViewport ActiveViewport { get; }
  }
}

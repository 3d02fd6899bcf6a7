namespace Rhino.Runtime.Code.Platform {
  public abstract class DocumentViewport : IDocumentViewport {
    protected DocumentViewport() : base() { }

    /// <summary>
    /// Returns the title of the platform document.
    /// </summary>
    public abstract string Title { get; }
  }
}

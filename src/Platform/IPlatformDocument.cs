/*
 * Describes an open document. TryBeginContext hands out a PlatformDocumentState for a
 * ContextIdentity, and TryEndContext takes both back.
 */
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Platform
{
    public interface IPlatformDocument
    {
        string Title { get; }
        string Location { get; }
        IDocumentViewport ActiveViewport { get; }
        bool TryBeginContext(ContextIdentity id, out PlatformDocumentState docState);
        bool TryEndContext(ContextIdentity id, PlatformDocumentState docState);
    }
}

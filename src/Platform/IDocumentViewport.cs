/*
 * Exposes a viewport by its title alone; IPlatformDocument returns one as ActiveViewport.
 */
namespace Rhino.Runtime.Code.Platform
{
    public interface IDocumentViewport
    {
        string Title { get; }
    }
}

/*
 * A context with a Result that raises Edited, passing itself to the handlers.
 */
namespace Rhino.Runtime.Code.Editing
{
    public delegate void ValidatedContextHandler(IValidatedContext context);

    public interface IValidatedContext
    {
        Result Result { get; }
        event ValidatedContextHandler Edited;
    }
}

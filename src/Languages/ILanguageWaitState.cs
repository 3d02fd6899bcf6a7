/*
 * Contract for a wait that returns a bool and can be cleared.
 */
namespace Rhino.Runtime.Code.Languages
{
    public interface ILanguageWaitState
    {
        bool Wait();
        void Clear();
    }
}

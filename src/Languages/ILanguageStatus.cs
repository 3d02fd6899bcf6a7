/*
 * Reports a language's readiness: StatusChanged passes the language with progress args, and
 * WaitReady or WaitReadyAsync gives a bool outcome, synchronously or as a Task.
 */
using System.Threading.Tasks;

namespace Rhino.Runtime.Code.Languages
{
    public delegate void LanguageStatusEventHandler(ILanguage language, ProgressChangedEventArgs args);

    public interface ILanguageStatus : IProgressStatus
    {
        bool IsWaiting { get; }
        event LanguageStatusEventHandler StatusChanged;
        bool WaitReady();
        Task<bool> WaitReadyAsync();
    }
}

/*
 * Declares the parties in a progress wait: a wait state that can be waited on and continued, a
 * handler for language status changes, and responders that answer yes/no and choice questions.
 */
using System.Threading.Tasks;

namespace Rhino.Runtime.Code.Languages
{
    public interface IProgressWaitState : IProgressState
    {
        bool IsWaiting { get; }
        void Wait();
        void Continue();
    }

    public interface IProgressStateHandler : LanguageRegistry.ILanguageLoadReporter
    {
        /// <summary>
        /// The signature matches LanguageStatusEventHandler, so this method can be attached to
        /// ILanguageStatus.StatusChanged as a method group.
        /// </summary>
        void StatusChanged(ILanguage language, ProgressChangedEventArgs args);
    }

    public interface IProgressWaitStateResponder : IProgressStateHandler
    {
        bool AskYesNoQuestion(WaitYesNo yesNoState);
        int AskChoiceQuestion(WaitChoice choiceState);
    }

    /// <summary>
    /// The sync and async responders extend the handler separately, so an implementation may offer
    /// either form or both.
    /// </summary>
    public interface IProgressWaitStateResponderAsync : IProgressStateHandler
    {
        Task<bool> AskYesNoQuestionAsync(WaitYesNo yesNoState);
        Task<int> AskChoiceQuestionAsync(WaitChoice choiceState);
    }
}

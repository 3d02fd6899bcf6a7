/*
 * Reports language start-up progress as console lines and answers every wait-state question
 * without asking anyone. Yes/no questions always get true and choice questions get their
 * DefaultResult, in both the blocking and the Task-based forms. All members are virtual, so a
 * subclass can prompt for real or send output elsewhere.
 */
using System;
using System.Threading.Tasks;

namespace Rhino.Runtime.Code.Languages
{
    /// <summary>
    /// Writes state to the console
    /// </summary>
    public class ProgressStatusResponder : IProgressWaitStateResponder, LanguageRegistry.ILanguageLoadReporter, IProgressWaitStateResponderAsync
    {
        public virtual void LoadProgressChanged(LanguageLoadProgressReport report) { }

        public virtual void StatusChanged(ILanguage language, ProgressChangedEventArgs args)
        {
            // Scales the progress fraction to a whole percent with rounding, e.g. a value of 0.42
            // prints as " 42%".
            int progressPercent = Convert.ToInt32(language.Status.Progress.Value * 100);

            // Below 100 the percent is padded to three characters and the message is shown; 100 or
            // more prints Complete instead.
            if (progressPercent < 100)
                WriteLine($"Initializing {language.Id.Name} {language.Id.Version}: {progressPercent,3}% - {language.Status.Progress.Message}");
            else
                WriteLine($"Initializing {language.Id.Name} {language.Id.Version}: Complete");
        }

        protected virtual void WriteLine(string text) => Console.WriteLine(text);

        public virtual bool AskYesNoQuestion(WaitYesNo yesNoState) => true;

        public virtual int AskChoiceQuestion(WaitChoice choiceState) => choiceState.DefaultResult;

        public virtual Task<bool> AskYesNoQuestionAsync(WaitYesNo yesNoState) => Task.FromResult(true);

        public virtual Task<int> AskChoiceQuestionAsync(WaitChoice choiceState) => Task.FromResult(choiceState.DefaultResult);
    }
}

/*
 * Carries a language spec's load progress either as a value and message or as a completed report
 * from GetComplete. The copy constructor duplicates all four properties.
 */
namespace Rhino.Runtime.Code.Languages;
public class LanguageLoadProgressReport
{
    public static LanguageLoadProgressReport GetComplete(LanguageSpec spec)
    {
        return new LanguageLoadProgressReport(spec, true);
    }
    public LanguageSpec Spec { get; }
    public float Value { get; protected set; }
    public string Message { get; protected set; } = string.Empty;
    public bool IsComplete { get; }
    private LanguageLoadProgressReport(LanguageSpec spec, bool completed)
    {
        Spec = spec;
        IsComplete = completed;
        // A completed report has Value 1.0 and an empty message. Reports from the public value
        // constructor always have IsComplete false.
        Value = IsComplete ? 1.0f : Value;
    }
	public LanguageLoadProgressReport(LanguageSpec spec, float value, string message)
    {
        Spec = spec;
        Value = value;
        Message = message;
    }
    public LanguageLoadProgressReport(LanguageLoadProgressReport progress)
    {
        Spec = progress.Spec;
        Value = progress.Value;
        Message = progress.Message;
        IsComplete = progress.IsComplete;
    }
}

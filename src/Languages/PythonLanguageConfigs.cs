using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Languages;

/// <summary>
/// Python language configurations. 
/// </summary>
public class PythonLanguageConfigs : ContextOptions
{
    /// <summary>
    /// Server support configuration.
    /// </summary>
    public PythonLanguageSupportConfigs Server { get; } = new PythonLanguageSupportConfigs();
}

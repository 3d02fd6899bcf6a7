using Rhino.Runtime.Code.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Rhino.Runtime.Code.Languages
{
  /// <summary>
  /// Represents an error that occurs during <see cref="Runtime"/> initialization.
  /// </summary>
  public class RuntimeInitConfigError : Diagnostic
  {
    /// <inheritdoc/>
    public RuntimeInitConfigError(string id, LanguageIdentity languageIdentity) : base(id, DiagnosticSeverity.Error, $"Runtime failed to initialize due to config error ({languageIdentity})")
    { }
  }
}

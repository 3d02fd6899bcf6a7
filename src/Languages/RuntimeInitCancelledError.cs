using Rhino.Runtime.Code.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Rhino.Runtime.Code.Languages
{
  /// <summary>
  /// Represents an error that occurs during <see cref="Runtime"/> initialization.
  /// </summary>
  public class RuntimeInitCancelledError : Diagnostic
  {
    /// <inheritdoc/>
    public RuntimeInitCancelledError(string id, LanguageIdentity languageIdentity) : base(id, DiagnosticSeverity.Error, $"Runtime initialization cancelled by user ({languageIdentity})")
    { }
  }
}

using Rhino.Runtime.Code.Diagnostics;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Rhino.Runtime.Code.Languages
{
  /// <summary>
  /// Represents an error that occurs during <see cref="Runtime"/> instantiation.
  /// </summary>
  public class RuntimeInitError : Diagnostic
  {
    /// <inheritdoc/>
    public RuntimeInitError(string id, LanguageIdentity languageIdentity) : base(id, DiagnosticSeverity.Error, $"Runtime failed to initialize ({languageIdentity})") 
    { }

    /// <inheritdoc/>
    public RuntimeInitError(string id, LanguageIdentity languageIdentity, Exception exception) : base(id, DiagnosticSeverity.Error, $"Runtime failed to initialize ({languageIdentity}) {exception}")
    { }
  }
}

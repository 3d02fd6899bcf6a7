/*
 * Exception types for language errors: a general LanguageException, a subtype for unsupported
 * features, and a missing-language error whose message names the spec.
 */
using System;
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Languages
{
  public class LanguageException : Exception
  {
    public LanguageException() : base() { }
    public LanguageException(string message) : base(message) { }
    public LanguageException(string message, Exception inner) : base(message, inner) { }
  }
  public class LanguageFeatureNotSupportedException : LanguageException
  {
    public LanguageFeatureNotSupportedException() : base() { }
    public LanguageFeatureNotSupportedException(string message) : base(message) { }
    public LanguageFeatureNotSupportedException(string message, Exception inner) : base(message, inner) { }
  }
  /// <summary>
  /// Derives from Exception directly, so catch blocks for LanguageException do not catch it.
  /// </summary>
  public class LanguageMissingException : Exception
  {
    public LanguageMissingException(LanguageSpec languageSpec) : base($"Can not find language {languageSpec}") { }
    /// <summary>
    /// Reads library.LanguageSpec while building the message.
    /// </summary>
    public LanguageMissingException(ILanguageLibrary library) : base($"Can not find library language {library.LanguageSpec}") { }
  }
}

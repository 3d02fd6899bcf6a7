/*
 * Zip extraction outcome that lists the extracted entries; failed and copied results hold an empty
 * array rather than null.
 */
namespace Rhino.Runtime.Code.Environments;

using System;
using System.Collections.Generic;

/// <summary>
/// Extraction Zip result object.
/// </summary>
public class ExtractZipResult : Result<IEnumerable<string>>
{
  public ExtractZipResult(string[] entries) :
    base(entries, true, string.Empty, null) { }

  public ExtractZipResult(string message, Exception exception) :
    base(Array.Empty<string>(), false, message, exception) { }

  /// <summary>
  /// Copies success, message and exception from a plain result but no entries, so even a successful
  /// copy lists none.
  /// </summary>
  public ExtractZipResult(Result result) :
    base(Array.Empty<string>(), result.Success, result.Message, result.Exception) { }
}

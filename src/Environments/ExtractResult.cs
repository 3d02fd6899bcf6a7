/*
 * Success carries the extracted location and an empty message; failure carries a null location, a
 * message and the exception.
 */
namespace Rhino.Runtime.Code.Environments;

using System;

/// <summary>
/// Extraction result object.
/// </summary>
public class ExtractResult : Result<string>
{
  public ExtractResult(string location) :
    base(location, true, string.Empty, null) { }

  public ExtractResult(string message, Exception exception) :
    base(null, false, message, exception) { }
}

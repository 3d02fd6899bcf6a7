/*
 * Carries an immutable snapshot of one logged message to MessageLogged handlers: its time, level,
 * raw text and formatted line.
 */
using System;

namespace Rhino.Runtime.Code.Logging
{
  public sealed class LoggerWriteEventArgs : EventArgs
  {
    public DateTime TimeStamp { get; }
    public LogLevel Level { get; }
    public string Message { get; }
    public string FormattedMessage { get; }

    /// <summary>
    /// Stamps the current UTC time for callers that have no timestamp of their own.
    /// </summary>
    public LoggerWriteEventArgs(LogLevel level, string message, string formattedMessage)
      : this(DateTime.UtcNow, level, message, formattedMessage) { }

    public LoggerWriteEventArgs(DateTime timestamp, LogLevel level, string message, string formattedMessage)
    {
      TimeStamp = timestamp;
      Level = level;
      Message = message;
      FormattedMessage = formattedMessage;
    }
  }
}

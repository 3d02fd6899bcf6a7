/*
 * Writes log messages to the console, filtered by Level, and raises MessageLogged after each
 * printed line. Text stays empty because nothing is buffered, and Purge clears the console window.
 */
using System;

namespace Rhino.Runtime.Code.Logging
{
  public class ConsoleLogger : ILogger
  {
    public LogLevel Level { get; set; } = LogLevel.Critical;
    public string Text { get; } = string.Empty;
    public event LoggerEventHandler<LoggerWriteEventArgs> MessageLogged;

    public void Critical(string message)
    {
      Write(LogLevel.Critical, message);
    }

    public void Error(string message)
    {
      Write(LogLevel.Error, message);
    }

    public void Warn(string message)
    {
      Write(LogLevel.Warn, message);
    }

    public void Info(string message)
    {
      Write(LogLevel.Info, message);
    }

    public void Debug(string message)
    {
      Write(LogLevel.Debug, message);
    }

    public void Trace(string message)
    {
      Write(LogLevel.Trace, message);
    }

    public void Write(LogLevel level, string message)
    {
      // Messages whose level compares below Level are dropped. With the Critical default, only
      // levels at or above Critical in enum order are printed.
      if (level < Level)
        return;

      // One UTC timestamp is shared by the console line and the event args, so both report the
      // same time.
      var timestamp = DateTime.UtcNow;
      var formatted = FormatMessage(level, timestamp, message);

      Console.WriteLine(formatted);

      if (MessageLogged != null)
      {
        var logArgs = new LoggerWriteEventArgs(timestamp, level, message, formatted);
        MessageLogged(this, logArgs);
      }
    }

    public void Purge()
    {
      Console.Clear();
    }

    public void Purge(TimeSpan timeSpan)
    {
      Console.Clear();
    }

    protected virtual string FormatMessage(LogLevel level, DateTime timestamp, string message)
    {
      // Subclasses can override this to change the line layout; by default it is level, time, the
      // [rhinocode] tag, then the message.
      return $"{level} {timestamp} [rhinocode] {message}";
    }
  }
}

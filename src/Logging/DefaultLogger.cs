/*
 * Keeps log lines in one in-memory stream shared by every instance, and writes that stream to a
 * per-process file when an unhandled exception reaches the app domain. Write filters by level,
 * trims and stamps each message, appends it under a shared lock and then raises MessageLogged
 * outside the lock. Read returns the whole buffer under the same lock, and Diag maps a
 * diagnostic's severity onto Error, Info or Warn.
 */
using Rhino.Runtime.Code.Diagnostics;
using System;
using System.Diagnostics;
using System.IO;

namespace Rhino.Runtime.Code.Logging
{
  public class DefaultLogger : ILogger
  {
    private static readonly object s_writelock = new object();
    private static readonly MemoryStream s_logStream = new MemoryStream();
    private static readonly StreamReader s_logStreamReader = new StreamReader(s_logStream);
    private static readonly StreamWriter s_logStreamWriter = new StreamWriter(s_logStream);
    private readonly string _logfile;

    public LogLevel Level { get; set; } = LogLevel.Info;

    public DefaultLogger(string logsdir)
    {
      if (! Directory.Exists(logsdir))
        Directory.CreateDirectory(logsdir);
      // The process id in the name keeps separate processes from writing to the same file, e.g.
      // rhinocode_4120.log for process 4120.
      _logfile = Path.Combine(logsdir, string.Format("rhinocode_{0}.log", Process.GetCurrentProcess().Id));
      AppDomain.CurrentDomain.UnhandledException += DumpLogs;
    }

    private void DumpLogs(object sender, UnhandledExceptionEventArgs e)
    {
      // Unsubscribing first keeps this handler from running again for this logger.
      AppDomain.CurrentDomain.UnhandledException -= DumpLogs;
      
      try
      {
        if(e.ExceptionObject is Exception ex)
          Error(string.Format("Fatal unhandled exception: {0}", ex));
        else
          Error(".net stack trace:\n" + Environment.StackTrace);

        // Failures here are swallowed, so the crash handler itself never throws.
        File.WriteAllText(_logfile, Read());
      }
      catch
      {
        // ignore
      }
    }

    public string Read()
    {
      lock (s_writelock)
      {
        s_logStreamWriter.Flush();

        // The reader and writer share one stream position, so it is saved and restored around the
        // read; later writes then keep appending where the writer left off.
        var pos = s_logStreamReader.BaseStream.Position;
        s_logStreamReader.BaseStream.Position = 0;
        var text = s_logStreamReader.ReadToEnd();
        s_logStreamReader.BaseStream.Position = pos;

        return text;
      }
    }

    #region ILogger (partial)

    public void Write(LogLevel level, string message)
    {
      // Messages ranked below Level are dropped before any other work.
      if (level < Level) return;
      // A null message throws here, and messages that are blank after trimming are skipped.
      message = message.Trim();
      if(string.IsNullOrWhiteSpace(message))
        return;
      var time = DateTime.UtcNow;
      var fmessage = $"{level} {time} [RhinoCode] {message}";
      lock (s_writelock)
      {
        s_logStreamWriter.WriteLine(fmessage);
      }
      MessageLogged?.Invoke(this, new LoggerWriteEventArgs(time, level, message + Environment.NewLine, fmessage + Environment.NewLine));
    }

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

    public event EventHandler<LoggerWriteEventArgs> MessageLogged;

    public void Diag(Diagnostic diag)
    {
      string message;
      if (diag.HasTarget)
        message = $"[{diag.Id}] {diag.Message} @ {diag.Target}";
      else
        message = $"[{diag.Id}] {diag.Message}";

      // Any other severity value is not logged.
      switch (diag.Severity)
      {
        case DiagnosticSeverity.Error:
          Error(message);
          break;
        case DiagnosticSeverity.Info:
          Info(message);
          break;
        case DiagnosticSeverity.Warning:
          Warn(message);
          break;
      }
    }

    #endregion
  }
}

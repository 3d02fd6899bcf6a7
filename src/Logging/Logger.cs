/*
 * Appends log lines to a per-process file in a logs directory and can read the file back as Text.
 * The constructor opens the file and subscribes to unhandled-exception notifications. If the file
 * cannot be opened, every write is skipped and Text is empty. Write and ReadBuffer are
 * synchronized on the instance, so a read never interleaves with an append. Dispose unsubscribes
 * and closes the stream.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Logging
{
  public sealed class Logger : IDisposableLogger
  {
    /// <summary>
    /// Default age passed to PurgeFiles by the parameterless Purge: seven days.
    /// </summary>
    private static TimeSpan s_purgeAnyBefore = TimeSpan.FromDays(7.0);
    private readonly FileStream _logStream;
    private readonly string _logfile;
    private readonly string _logsPath;
    private readonly bool _isReady;

    public LogLevel Level { get; set; } = LogLevel.Info;
    public string Text => ReadBuffer();

    public Logger(string logsdir)
    {
      _logsPath = logsdir;

      if (!Directory.Exists(logsdir))
        Directory.CreateDirectory(logsdir);

      // Naming by process id gives each running process its own file. FileMode.Create truncates a
      // file left by an earlier process with the same id.
      _logfile = Path.Combine(logsdir, $"rhinocode_{Process.GetCurrentProcess().Id}.log");

      try
      {
        _logStream = new FileStream(_logfile, FileMode.Create);
        _isReady = true;
      }
      catch { }

      AppDomain.CurrentDomain.UnhandledException += DumpLogs;
    }

    public event LoggerEventHandler<LoggerWriteEventArgs> MessageLogged;

    #region Public Methods

    [MethodImpl(MethodImplOptions.Synchronized)]
    public void Write(LogLevel level, string message)
    {
      if (!_isReady)
        return;

      // Blank or whitespace-only messages are never written, even at an enabled level.
      if (level >= Level && !string.IsNullOrWhiteSpace(message))
      {
        var datetime = DateTime.UtcNow;
        var formatted = $"{level} {datetime} [RhinoCode] {message}";
        var logString = $"{formatted}{Environment.NewLine}";
        var bytes = Encoding.UTF8.GetBytes(logString);

        _logStream.Write(bytes, 0, bytes.Length);
        // Flushing after each line keeps the file current if the process ends abruptly.
        _logStream.Flush();

        if (MessageLogged != null)
        {
          var logArgs = new LoggerWriteEventArgs(datetime, level, message, formatted);
          MessageLogged(this, logArgs);
        }
      }
    }

    public void Critical(string message) => Write(LogLevel.Critical, message);
    public void Error(string message) => Write(LogLevel.Error, message);
    public void Warn(string message) => Write(LogLevel.Warn, message);
    public void Info(string message) => Write(LogLevel.Info, message);
    public void Debug(string message) => Write(LogLevel.Debug, message);
    public void Trace(string message) => Write(LogLevel.Trace, message);

    public void Purge()
    {
      _logsPath.PurgeFiles(s_purgeAnyBefore);
    }

    public void Purge(TimeSpan before)
    {
      _logsPath.PurgeFiles(before);
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    private string ReadBuffer()
    {
      if (!_isReady)
        return string.Empty;

      // Flush, rewind to read the whole file, then restore the saved position so later writes
      // still append at the end. leaveOpen true keeps the reader from closing the shared stream.
      _logStream.Flush();
      var position = _logStream.Position;
      _logStream.Seek(0, SeekOrigin.Begin);

      using (var reader = new StreamReader(_logStream, Encoding.UTF8, true, 1024, true))
      {
        var text = reader.ReadToEnd();
        _logStream.Seek(position, SeekOrigin.Begin);
        return text;
      }
    }
    #endregion Public Methods

    #region Private Event Handlers

    private void DumpLogs(object sender, UnhandledExceptionEventArgs e)
    {
      // Unsubscribes first, so the handler runs at most once per logger.
      AppDomain.CurrentDomain.UnhandledException -= DumpLogs;

      try
      {
        if (e.ExceptionObject is Exception ex)
          Error($"Fatal unhandled exception: {ex.ToString()}");
        else
          Error($".net stack trace:\n{Environment.StackTrace}");

        // Any failure while dumping is swallowed, since the process is already handling an
        // unhandled exception.
        File.WriteAllText(_logfile, Text);
      }
      catch { }
    }

    #endregion Private Event Handlers

    public void Dispose()
    {
      AppDomain.CurrentDomain.UnhandledException -= DumpLogs;
      _logStream?.Dispose();
      GC.SuppressFinalize(this);
    }
  }
}

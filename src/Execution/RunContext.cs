/*
 * Run settings for a script: optional input, output and error streams, input and output parameter
 * sets, and run and execute timings taken from the profiler. Write and WriteLine go to the console
 * unless ExclusiveStreams is set. In that case the text is UTF-8 encoded and written to
 * OutputStream, and dropped when there is no output stream. The Try helpers write and flush, and
 * report false when the stream is missing or not writable. Constructors can create the platform's
 * default output and error streams.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace Rhino.Runtime.Code.Execution
{
  public class RunContext : BuildContext
  {
    /// <summary>
    /// Step ids under which the profiler stores run and execute totals, read back by
    /// LastRunTimeSpan and LastExecuteTimeSpan.
    /// </summary>
    internal const int RUN_STEP = 1;
    internal const int EXEC_STEP = 2;

    public ResetStreamPolicy ResetStreamsPolicy { get; set; } =
      ResetStreamPolicy.ResetToPreviousStream;

    public bool ExclusiveStreams { get; set; }
    public bool RecordDocumentUndo { get; set; }

    public Stream? InputStream { get; set; }
    public Stream? OutputStream { get; set; }
    public Stream? ErrorStream { get; set; }

    public ContextParams Inputs { get; set; } =
      new ContextParams(ConvertDirection.Incoming);

    /// <summary>
    /// Outputs reset on a conversion error; Inputs keep the default behaviour.
    /// </summary>
    public ContextParams Outputs { get; set; } =
      new ContextParams(ConvertDirection.Outgoing)
      {
        ResetOnConvertError = true
      };

    public bool AutoApplyParams { get; set; }

    public bool HasInputStream => InputStream is not null;
    public bool HasOutputStream => OutputStream is not null;
    public bool HasErrorStream => ErrorStream is not null;

    /// <summary>
    /// True when any one of the three streams is set.
    /// </summary>
    public bool HasIOStreams => HasInputStream || HasOutputStream ||
                                HasErrorStream;

    internal bool Inspected;

    protected RunContext(
      BuildKind buildKind,
      bool defaultOutputStream,
      bool defaultErrorStream) :
      base(buildKind)
    {
      // Streams are created only when asked for; InputStream is never created here.
      CreateStreams(defaultOutputStream, defaultErrorStream);
    }

    protected RunContext(
      BuildKind buildKind,
      string name,
      bool defaultOutputStream,
      bool defaultErrorStream) :
      base(buildKind, name)
    {
      CreateStreams(defaultOutputStream, defaultErrorStream);
    }

    protected RunContext(
      BuildKind buildKind,
      ContextIdentity contextId,
      bool defaultOutputStream,
      bool defaultErrorStream) :
      base(buildKind, contextId)
    {
      CreateStreams(defaultOutputStream, defaultErrorStream);
    }

    public RunContext(
      bool defaultOutputStream = false,
      bool defaultErrorStream = false) :
      this(BuildKind.Run, defaultOutputStream, defaultErrorStream)
    {
    }

    public RunContext(
      string name,
      bool defaultOutputStream = false,
      bool defaultErrorStream = false) :
      this(BuildKind.Run, name, defaultOutputStream, defaultErrorStream)
    {
    }

    public RunContext(
      ContextIdentity contextId,
      bool defaultOutputStream = false,
      bool defaultErrorStream = false) :
      this(BuildKind.Run, contextId, defaultOutputStream, defaultErrorStream)
    {
    }

    public TimeSpan LastRunTimeSpan
    {
      get
      {
        // Returns zero when metrics are off or no run step has ended yet, because the profiler
        // holds totals only after EndStep.
        if (CollectPerformanceMetrics &&
            Profiler.TryGetTimeSpan(RUN_STEP, out var span))
        {
          return span;
        }

        return TimeSpan.Zero;
      }
    }

    public TimeSpan LastExecuteTimeSpan
    {
      get
      {
        if (CollectPerformanceMetrics &&
            Profiler.TryGetTimeSpan(EXEC_STEP, out var span))
        {
          return span;
        }

        return TimeSpan.Zero;
      }
    }

    public void Write(object? value)
    {
      if (ExclusiveStreams)
      {
        // Null becomes an empty string, as does a ToString that returns null.
        TryWrite(value is not null ? value.ToString() ?? string.Empty : string.Empty);
      }
      else
      {
        Console.Write(value);
      }
    }

    public void Write(string? value)
    {
      if (ExclusiveStreams)
      {
        TryWrite(value);
      }
      else
      {
        Console.Write(value);
      }
    }

    public void Write(char[] buffer, int index, int count)
    {
      if (ExclusiveStreams)
      {
        // Characters are encoded to UTF-8 so they can use the byte overload, e.g. 'a', 'b', 'é'
        // become 4 bytes.
        var bytes = Encoding.UTF8.GetBytes(buffer, index, count);
        TryWrite(bytes, 0, bytes.Length);
      }
      else
      {
        Console.Write(buffer, index, count);
      }
    }

    public void Write(string format, params object?[] arg)
    {
      if (ExclusiveStreams)
      {
        // Formatted with the current thread's culture before being written as text.
        TryWrite(
          string.Format(
            Thread.CurrentThread.CurrentCulture,
            format,
            arg));
      }
      else
      {
        Console.Write(format, arg);
      }
    }

    public void WriteLine()
    {
      if (ExclusiveStreams)
      {
        TryWriteLine();
      }
      else
      {
        Console.WriteLine();
      }
    }

    public void WriteLine(object? value)
    {
      if (ExclusiveStreams)
      {
        TryWriteLine(value is not null ? value.ToString() ?? string.Empty : string.Empty);
      }
      else
      {
        Console.WriteLine(value);
      }
    }

    public void WriteLine(string? value)
    {
      if (ExclusiveStreams)
      {
        TryWriteLine(value);
      }
      else
      {
        Console.WriteLine(value);
      }
    }

    public void WriteLine(char[] buffer, int index, int count)
    {
      if (ExclusiveStreams)
      {
        var bytes = Encoding.UTF8.GetBytes(buffer, index, count);
        TryWriteLine(bytes, 0, bytes.Length);
      }
      else
      {
        Console.WriteLine(buffer, index, count);
      }
    }

    public void WriteLine(string format, params object?[] arg)
    {
      if (ExclusiveStreams)
      {
        TryWriteLine(
          string.Format(
            Thread.CurrentThread.CurrentCulture,
            format,
            arg));
      }
      else
      {
        Console.WriteLine(format, arg);
      }
    }

    /// <summary>
    /// Returns false without writing when no output stream is set.
    /// </summary>
    public virtual bool TryWrite(string? text)
    {
      if ( !HasOutputStream ) return false;
      return TryStreamWrite(OutputStream, text);
    }

    public virtual bool TryWrite(byte[] buffer, int offset, int count)
    {
      if ( !HasOutputStream ) return false;
      return TryStreamWrite(OutputStream, buffer, offset, count);
    }

    public virtual bool TryWriteLine()
    {
      if ( !HasOutputStream ) return false;
      return TryStreamWriteLine(OutputStream);
    }

    public virtual bool TryWriteLine(string? text)
    {
      if ( !HasOutputStream ) return false;
      return TryStreamWriteLine(OutputStream, text);
    }

    public virtual bool TryWriteLine(byte[] buffer, int offset, int count)
    {
      if ( !HasOutputStream ) return false;
      return TryStreamWriteLine(OutputStream, buffer, offset, count);
    }

    /// <summary>
    /// Error text goes only to ErrorStream; the Write and WriteLine methods never use it.
    /// </summary>
    public virtual bool TryWriteError(string? text)
    {
      if ( !HasErrorStream ) return false;
      return TryStreamWrite(ErrorStream, text);
    }

    public virtual bool TryWriteErrorLine(string? text)
    {
      if ( !HasErrorStream ) return false;
      return TryStreamWriteLine(ErrorStream, text);
    }

    public virtual bool TryWriteException(Exception exception)
    {
      if (exception is null)
        throw new ArgumentNullException(nameof(exception));

      // The inner exception's text is appended on its own line after the outer exception's text.
      var builder = new StringBuilder(exception.ToString());
      var innerException = exception.InnerException;
      if (innerException is not null)
      {
        builder.AppendLine();
        builder.Append(innerException);
      }

      return TryWriteErrorLine(builder.ToString());
    }

    protected static bool TryStreamWrite(
      Stream stream,
      byte[] buffer,
      int offset,
      int count)
    {
      if (stream is null)
        throw new ArgumentNullException(nameof(stream));

      if (stream.CanWrite)
      {
        stream.Write(buffer, offset, count);
        // Each write is flushed at once, so readers of the stream see output immediately.
        stream.Flush();
        return true;
      }

      return false;
    }

    protected static bool TryStreamWrite(Stream stream, string? text)
    {
      if (stream is null)
        throw new ArgumentNullException(nameof(stream));

      if (stream.CanWrite)
      {
        // Null text writes zero bytes, but the stream is still flushed and true is returned.
        var buffer = Encoding.UTF8.GetBytes(text ?? string.Empty);
        stream.Write(buffer, 0, buffer.Length);
        stream.Flush();
        return true;
      }

      return false;
    }

    protected static bool TryStreamWriteLine(Stream stream)
    {
      if (stream is null)
        throw new ArgumentNullException(nameof(stream));

      if (stream.CanWrite)
      {
        // The line break is Environment.NewLine encoded as UTF-8, e.g. 2 bytes for "\r\n" on
        // Windows.
        var buffer = Encoding.UTF8.GetBytes(Environment.NewLine);
        stream.Write(buffer, 0, buffer.Length);
        stream.Flush();
        return true;
      }

      return false;
    }

    protected static bool TryStreamWriteLine(
      Stream stream,
      byte[] buffer,
      int offset,
      int count)
    {
      if (stream is null)
        throw new ArgumentNullException(nameof(stream));

      if (stream.CanWrite)
      {
        // The results of the two inner writes are not used; the CanWrite check above decides the
        // return value.
        TryStreamWrite(stream, buffer, offset, count);
        TryStreamWriteLine(stream);
        return true;
      }

      return false;
    }

    protected static bool TryStreamWriteLine(Stream stream, string? text)
    {
      if (stream is null)
        throw new ArgumentNullException(nameof(stream));

      if (stream.CanWrite)
      {
        TryStreamWrite(stream, text);
        TryStreamWriteLine(stream);
        return true;
      }

      return false;
    }

    private void CreateStreams(bool defaultOutputStream, bool defaultErrorStream)
    {
      // PlatformStream supplies the default output and error streams.
      if (defaultOutputStream)
        OutputStream = PlatformStream.CreateOutput();
      if (defaultErrorStream)
        ErrorStream = PlatformStream.CreateError();
    }
  }
}

/*
 * Defines a leveled logger. Six methods named after the LogLevel values sit beside Write, which
 * takes the level explicitly. MessageLogged carries LoggerWriteEventArgs, Text exposes the
 * logger's text, and Purge has a TimeSpan overload.
 */
using System;

namespace Rhino.Runtime.Code.Logging
{
    /// <summary>
    /// Values run from Trace = 0 to Critical = 5, so a comparison such as Warn &gt; Info holds.
    /// </summary>
    public enum LogLevel { Trace, Debug, Info, Warn, Error, Critical }

    public delegate void LoggerEventHandler<TEventArgs>(ILogger logger, TEventArgs args)
        where TEventArgs : EventArgs;

    public interface ILogger
    {
        LogLevel Level { get; set; }
        string Text { get; }
        event LoggerEventHandler<LoggerWriteEventArgs> MessageLogged;
        void Critical(string message);
        void Error(string message);
        void Warn(string message);
        void Info(string message);
        void Debug(string message);
        void Trace(string message);
        void Write(LogLevel level, string message);
        void Purge();
        void Purge(TimeSpan timeSpan);
    }

    public interface IDisposableLogger : ILogger, IDisposable { }
}

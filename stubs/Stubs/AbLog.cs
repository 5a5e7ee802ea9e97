// Stand-in for the AbLog library (the maker's logger, formerly named CytaLin/ICytaLin): the log
// interface and a logger that appends lines to a log file.
using System;
using System.IO;
using AbLog.Commons.Interfaces;

namespace AbLog.Commons.Interfaces
{
    /// <summary>
    /// Each level takes a message, a message with an exception, or an exception alone.
    /// </summary>
    public interface IAbLog
    {
        void Debug(object message, Exception exception = null);
        void Info(object message, Exception exception = null);
        void Warn(object message, Exception exception = null);
        void Error(object message, Exception exception = null);
        void Fatal(object message, Exception exception = null);
    }
}

namespace AbLog.Commons
{
    /// <summary>
    /// Writes "time [LEVEL] message" lines, followed by the exception, to one file.
    /// </summary>
    public class FileLogger : IAbLog
    {
        private readonly object _lock = new object();

        public FileLogger(string logFilePath)
        {
            LogFilePath = logFilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(logFilePath)));
        }

        public string LogFilePath { get; }

        public void Debug(object message, Exception exception = null) => Write("DEBUG", message, exception);
        public void Info(object message, Exception exception = null) => Write("INFO", message, exception);
        public void Warn(object message, Exception exception = null) => Write("WARN", message, exception);
        public void Error(object message, Exception exception = null) => Write("ERROR", message, exception);
        public void Fatal(object message, Exception exception = null) => Write("FATAL", message, exception);

        private void Write(string level, object message, Exception exception)
        {
            var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {message}";
            if (exception != null)
            {
                line += Environment.NewLine + exception;
            }

            lock (_lock)
            {
                File.AppendAllText(LogFilePath, line + Environment.NewLine);
            }
        }
    }
}

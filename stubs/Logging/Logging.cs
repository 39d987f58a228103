// Replacement for the maker's logging library Dial.Infrastructure.Logging, which no registry
// serves: only the members the parts call. Written from its callers.
using System;

namespace Dial.Infrastructure.Logging
{
    public enum LogLevel
    {
        Debug,
        Info,
        Warning,
        Error,
        Fatal
    }

    public interface ILogger
    {
        void Info(string message);
        void Error(string message);
        void Error(Exception exception);
        void Error(Exception exception, string message);
        void Fatal(Exception exception);
    }

    public interface ILoggerFactory
    {
        ILogger CreateForType<T>();
    }
}

namespace Dial.Infrastructure.Logging.Impl
{
    using System.IO;

    /// <summary>Appends one dated line per entry to the text file it was given.</summary>
    public class SimpleTextLoggerFactory : ILoggerFactory
    {
        private static readonly object FileLock = new object();
        private readonly string _path;

        public SimpleTextLoggerFactory(string path)
        {
            _path = path;
        }

        public ILogger CreateForType<T>()
        {
            return new TextLogger(this, typeof(T).Name);
        }

        private void Write(LogLevel level, string source, string message, Exception exception)
        {
            var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {level} {source}: {message}";
            if (exception != null)
                line += " " + exception;
            lock (FileLock)
                File.AppendAllText(_path, line + Environment.NewLine);
        }

        private sealed class TextLogger : ILogger
        {
            private readonly SimpleTextLoggerFactory _factory;
            private readonly string _source;

            public TextLogger(SimpleTextLoggerFactory factory, string source)
            {
                _factory = factory;
                _source = source;
            }

            public void Info(string message) => _factory.Write(LogLevel.Info, _source, message, null);
            public void Error(string message) => _factory.Write(LogLevel.Error, _source, message, null);
            public void Error(Exception exception) => _factory.Write(LogLevel.Error, _source, exception.Message, exception);
            public void Error(Exception exception, string message) => _factory.Write(LogLevel.Error, _source, message, exception);
            public void Fatal(Exception exception) => _factory.Write(LogLevel.Fatal, _source, exception.Message, exception);
        }
    }

    /// <summary>Passes to the inner factory's loggers only the entries at or above the level.</summary>
    public class LogLevelFilterFactory : ILoggerFactory
    {
        private readonly ILoggerFactory _inner;
        private readonly LogLevel _level;

        public LogLevelFilterFactory(ILoggerFactory inner, LogLevel level)
        {
            _inner = inner;
            _level = level;
        }

        public ILogger CreateForType<T>()
        {
            return new FilterLogger(_inner.CreateForType<T>(), _level);
        }

        private sealed class FilterLogger : ILogger
        {
            private readonly ILogger _inner;
            private readonly LogLevel _level;

            public FilterLogger(ILogger inner, LogLevel level)
            {
                _inner = inner;
                _level = level;
            }

            private bool Passes(LogLevel level) => level >= _level;

            public void Info(string message) { if (Passes(LogLevel.Info)) _inner.Info(message); }
            public void Error(string message) { if (Passes(LogLevel.Error)) _inner.Error(message); }
            public void Error(Exception exception) { if (Passes(LogLevel.Error)) _inner.Error(exception); }
            public void Error(Exception exception, string message) { if (Passes(LogLevel.Error)) _inner.Error(exception, message); }
            public void Fatal(Exception exception) { if (Passes(LogLevel.Fatal)) _inner.Fatal(exception); }
        }
    }
}

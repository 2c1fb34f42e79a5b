// Stand-in for the logging library At.Pkgs.Logging, which no package registry serves: a small
// working logger with only the members the Core and the Core.Proxy call.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using At.Pkgs.Logging.Rule;
using At.Pkgs.Logging.Sink;

namespace At.Pkgs.Logging
{
    public enum LogLevel
    {
        Debug,
        Error
    }

    public class LogManager
    {
        private readonly IDictionary<string, Log> _logs = new Dictionary<string, Log>();
        private LogLevelResolver[] _resolvers = new LogLevelResolver[0];

        public Appender Appender { get; set; }
        public bool LogExtendedFrame { get; set; }
        public int LogFrameDepth { get; set; }
        public bool LogProcessId { get; set; }
        public bool LogManagedThreadId { get; set; }

        /// <summary>
        /// Replaces the rules; the first resolver that answers for a log's name sets its level.
        /// </summary>
        public void Update(LogLevelResolver[] resolvers)
        {
            lock (_logs)
            {
                _resolvers = resolvers;
                foreach (var log in _logs.Values) log.Level = Resolve(log.Name);
            }
        }

        private LogLevel? Resolve(string name)
        {
            foreach (var resolver in _resolvers)
            {
                var level = resolver(name);
                if (level.HasValue) return level;
            }
            return null;
        }

        public Log LogFor(string name)
        {
            lock (_logs)
            {
                Log log;
                if (!_logs.TryGetValue(name, out log))
                {
                    log = new Log(this, name) { Level = Resolve(name) };
                    _logs.Add(name, log);
                }
                return log;
            }
        }

        public Log LogFor(object sender)
        {
            var type = sender as Type ?? sender.GetType();
            return LogFor(type.FullName);
        }

        internal void Write(Log log, LogLevel level, string message)
        {
            var appender = Appender;
            if (appender == null) return;
            var builder = new StringBuilder();
            builder.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")).Append(' ').Append(level).Append(' ').Append(log.Name);
            if (LogProcessId) builder.Append(" pid=").Append(Process.GetCurrentProcess().Id);
            if (LogManagedThreadId) builder.Append(" tid=").Append(Thread.CurrentThread.ManagedThreadId);
            if (LogExtendedFrame)
            {
                // Frames 0 and 1 are this method and the Log method; the caller's frames follow.
                var trace = new StackTrace(3, false);
                for (var i = 0; i < LogFrameDepth && i < trace.FrameCount; i++)
                {
                    var method = trace.GetFrame(i).GetMethod();
                    if (method != null) builder.Append(" at ").Append(method.DeclaringType).Append('.').Append(method.Name);
                }
            }
            builder.Append(": ").Append(message);
            appender.Append(builder.ToString());
        }
    }

    public class Log
    {
        private readonly LogManager _manager;

        internal Log(LogManager manager, string name)
        {
            _manager = manager;
            Name = name;
        }

        public string Name { get; private set; }

        internal LogLevel? Level { get; set; }

        private void Write(LogLevel level, string message)
        {
            if (Level.HasValue && level >= Level.Value) _manager.Write(this, level, message);
        }

        public void Debug(string message)
        {
            Write(LogLevel.Debug, message);
        }

        public void Error(Exception exception)
        {
            Write(LogLevel.Error, exception.ToString());
        }
    }
}

namespace At.Pkgs.Logging.Rule
{
    public delegate bool LogMatcher(string name);

    /// <summary>
    /// Answers the level for a log name, or null when the rule does not apply to it.
    /// </summary>
    public delegate LogLevel? LogLevelResolver(string name);

    public static class LogMatchers
    {
        /// <summary>
        /// '*' matches any run of characters and '?' any one character.
        /// </summary>
        public static LogMatcher NameMatchesPattern(string pattern)
        {
            var regex = new Regex("^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$");
            return name => regex.IsMatch(name);
        }
    }

    public static class LogLevelResolvers
    {
        public static LogLevelResolver LogMatches(LogMatcher matcher, LogLevel level)
        {
            return name => matcher(name) ? level : (LogLevel?)null;
        }
    }
}

namespace At.Pkgs.Logging.Sink
{
    public interface Appender
    {
        void Append(string message);
        void Flush();
    }

    /// <summary>
    /// Writes to System.Diagnostics.Debug, whose listeners decide where the text goes.
    /// </summary>
    public class DiagnosticsDebugAppender : Appender
    {
        public void Append(string message)
        {
            System.Diagnostics.Debug.WriteLine(message);
        }

        public void Flush()
        {
            System.Diagnostics.Debug.Flush();
        }
    }

    public class Synchronized : Appender
    {
        private readonly Appender _appender;

        public Synchronized(Appender appender)
        {
            _appender = appender;
        }

        public void Append(string message)
        {
            lock (this) _appender.Append(message);
        }

        public void Flush()
        {
            lock (this) _appender.Flush();
        }
    }

    public class AutoFlush : Appender
    {
        private readonly Appender _appender;

        public AutoFlush(Appender appender)
        {
            _appender = appender;
        }

        public void Append(string message)
        {
            _appender.Append(message);
            _appender.Flush();
        }

        public void Flush()
        {
            _appender.Flush();
        }
    }
}

// Stand-in for the vendor platform: contextual logging helpers.
using NLog;

namespace LanroLia.Common.Log.Extensions
{
    /// <summary>Extension methods adding bound context values to log messages.</summary>
    public static class LoggerExtensions
    {
        /// <summary>Starts a context whose bound values are appended to the message.</summary>
        public static LogContext WithContext(this ILogger logger)
        {
            return new LogContext(logger);
        }
    }

    /// <summary>A logger plus name/value pairs written after each message.</summary>
    public sealed class LogContext
    {
        private readonly ILogger _logger;
        private readonly List<KeyValuePair<string, object>> _values = new List<KeyValuePair<string, object>>();

        internal LogContext(ILogger logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <summary>Adds a name/value pair; returns this context for chaining.</summary>
        public LogContext Bind(string name, object value)
        {
            _values.Add(new KeyValuePair<string, object>(name, value));
            return this;
        }

        /// <summary>Logs <paramref name="message"/> at Info level followed by the bound pairs.</summary>
        public void Info(string message)
        {
            if (!_logger.IsInfoEnabled)
            {
                return;
            }
            _logger.Info(Format(message));
        }

        private string Format(string message)
        {
            if (_values.Count == 0)
            {
                return message;
            }
            var pairs = string.Join(", ", _values.Select(p => $"{p.Key}={p.Value ?? "null"}"));
            return $"{message} {{{pairs}}}";
        }
    }
}

// Stand-in for the vendor platform: entry point to the platform's NLog loggers.
using NLog;
using NLog.Config;
using NLog.Targets;

namespace LanroLia.Common.Log
{
    /// <summary>Hands out NLog loggers, setting up a console configuration on first use when none exists.</summary>
    public static class PlatformLogManager
    {
        /// <summary>Layout of the console target and of the <c>VerboseLayout</c> variable.</summary>
        public const string VerboseLayout =
            "${longdate}|${level:uppercase=true}|${logger}|${message}${onexception:|${exception:format=tostring}}";

        private const string DefaultLoggerName = "LanroLia.Platform";
        private static readonly object _sync = new object();
        private static bool _configured;

        /// <summary>The platform's default logger.</summary>
        public static ILogger GetDefaultLogger()
        {
            return GetDefaultLogger(DefaultLoggerName);
        }

        /// <summary>A logger with the given name.</summary>
        public static ILogger GetDefaultLogger(string name)
        {
            EnsureConfigured();
            return LogManager.GetLogger(string.IsNullOrEmpty(name) ? DefaultLoggerName : name);
        }

        private static void EnsureConfigured()
        {
            if (Volatile.Read(ref _configured))
            {
                return;
            }
            lock (_sync)
            {
                if (_configured)
                {
                    return;
                }
                var current = LogManager.Configuration;
                if (current == null || current.AllTargets.Count == 0)
                {
                    var config = new LoggingConfiguration();
                    var console = new ConsoleTarget("console") { Layout = VerboseLayout };
                    config.AddTarget(console);
                    config.LoggingRules.Add(new LoggingRule("*", LogLevel.Info, LogLevel.Fatal, console));
                    config.Variables["VerboseLayout"] = VerboseLayout;
                    LogManager.Configuration = config;
                }
                Volatile.Write(ref _configured, true);
            }
        }
    }
}

// Stand-in for the vendor platform: log settings service working on the NLog configuration.
using LanroLia.Common.DTO.Appliance;
using LanroLia.Common.Log;
using NLog;

namespace LanroLia.Common.Services
{
    /// <summary>Reads and changes the minimum level of the platform's NLog rules.</summary>
    public class PlatformLogService : ILogService
    {
        private const string PlatformRulePattern = "*";

        /// <summary>The lowest minimum level of the platform's own rules, as its name (e.g. "Info"); "Off" when nothing is enabled.</summary>
        public DtoLogSettings GetLogSettings()
        {
            PlatformLogManager.GetDefaultLogger();
            var config = LogManager.Configuration;
            var lowest = LogLevel.Off;
            if (config != null)
            {
                foreach (var rule in config.LoggingRules.Where(r => r.LoggerNamePattern == PlatformRulePattern))
                {
                    foreach (var level in rule.Levels)
                    {
                        if (level < lowest)
                        {
                            lowest = level;
                        }
                    }
                }
            }
            return new DtoLogSettings { LogLevel = lowest.Name };
        }

        /// <summary>
        /// Sets the minimum level of the platform's own rules (pattern "*"), up to Fatal.
        /// Throws <see cref="ArgumentException"/> on a missing or unknown level.
        /// </summary>
        public void SetLogSettings(DtoLogSettings settings)
        {
            if (settings == null || string.IsNullOrWhiteSpace(settings.LogLevel))
            {
                throw new ArgumentException("A log level is required.", nameof(settings));
            }
            var level = LogLevel.FromString(settings.LogLevel);
            PlatformLogManager.GetDefaultLogger();
            var config = LogManager.Configuration;
            if (config == null)
            {
                return;
            }
            foreach (var rule in config.LoggingRules)
            {
                if (rule.LoggerNamePattern == PlatformRulePattern)
                {
                    rule.SetLoggingLevels(level, LogLevel.Fatal);
                }
            }
            LogManager.ReconfigExistingLoggers();
        }
    }
}

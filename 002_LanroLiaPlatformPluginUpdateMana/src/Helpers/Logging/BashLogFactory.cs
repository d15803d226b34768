/*
 * Sets up a dedicated NLog file target for bash client logging from the Log:bash configuration
 * section. InitLogger binds that section into BashClientLogConfig and fills gaps with defaults. It
 * then builds a FileTarget and, when EnableLogs is set, registers it with rules that route
 * BashHelper and AptOutputValidator loggers to it. Everything changes the process-wide
 * LogManager.Configuration, and the target name marks that setup already ran.
 */
using Microsoft.Extensions.Configuration;
using NLog;
using NLog.Config;
using NLog.Targets;
using LanroLia.Common.Log;
using LanroLia.Utils.Serialization;
using System;
using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.UpdateManager.Helpers.Logging;

public class BashLogFactory
{
    private const string LogSettingsRootPath = "Log";

    private const string BashClientLogSettingsKey = "bash";

    private readonly IConfigurationRoot _config;

    private ILogger _logger = PlatformLogManager.GetDefaultLogger();

    public BashLogFactory(IConfigurationRoot config)
    {
        _config = config;
    }

    public ILogger GetLogger(string categoryName) => LogManager.GetLogger(categoryName);

    public void InitLogger()
    {
        // A FileTarget already registered under this name means registration happened before, so
        // returning keeps repeated calls from adding duplicate targets and rules.
        if (LogManager.Configuration.FindTargetByName(DefaultBashClientLogSettings.FileTargetName) is FileTarget)
        {
            return;
        }

        try
        {
            var logConfig = GetLogSettingsFromConfig(_config);
            _logger.Info($"Bash client log settings: {JsonSerializationHelper.ToJsonNew(logConfig)}");

            // A section with EnableLogs alone takes the default path, level and rotation.
            logConfig.Log ??= new BashClientLogSettings();
            var logRotate = logConfig.Log.LogRotate;
            if (logRotate == null)
            {
                _logger.Info("Log rotation parameters are not declared in the configuration. The default log rotation settings will be used.");
                logRotate = new BashClientLogRotateSettings();
            }

            // Built whether or not logging is enabled, but only handed to NLog inside the
            // EnableLogs branch.
            var fileTarget = new FileTarget()
            {
                Name = DefaultBashClientLogSettings.FileTargetName,
                FileName = logConfig.Log.FileName,
                Layout = DefaultBashClientLogSettings.FileTargetLayout,
                KeepFileOpen = true,
                ArchiveFileName = logRotate.ArchiveFileName,
                ArchiveAboveSize = logRotate.ArchiveAboveSize,
                ArchiveNumbering = logRotate.ArchiveNumbering,
                ArchiveOldFileOnStartup = logRotate.ArchiveOldFileOnStartup,
                ArchiveDateFormat = logRotate.ArchiveDateFormat,
                MaxArchiveFiles = logRotate.MaxArchiveFiles,
                EnableArchiveFileCompression = logRotate.EnableArchiveFileCompression
            };

            if (logConfig.EnableLogs)
            {
                LogManager.Configuration.AddTarget(fileTarget);

                var loggingRules = new List<LoggingRule>();

                // NLog's * wildcard matches any logger name ending in .BashHelper. Events from the
                // configured level up to Fatal go to the file, and Final stops later rules from
                // also handling them.
                loggingRules.Add(new LoggingRule("*.BashHelper", logConfig.Log.LogLevel, LogLevel.Fatal, fileTarget)
                {
                    Final = true
                });

                loggingRules.Add(new LoggingRule("*.AptOutputValidator", logConfig.Log.LogLevel, LogLevel.Fatal, fileTarget)
                {
                    Final = true
                });

                foreach (var loggingRule in loggingRules)
                {
                    // Index 0 puts these rules ahead of the existing ones, so Final takes effect
                    // before any other rule sees the events.
                    LogManager.Configuration.LoggingRules.Insert(0, loggingRule);
                }
            }

            var bashClientLogger = GetLogger(DefaultBashClientLogSettings.FileTargetName);
            bashClientLogger.Error("Init logger completed");
        }
        catch (Exception ex)
        {
            // ignore bash logger initialization failures
            var bashClientLogger = GetLogger(DefaultBashClientLogSettings.FileTargetName);
            // The exception is swallowed; only its message is written through the bash_client
            // logger.
            bashClientLogger?.Error("Failed to initialize BashClient logger: " + ex.Message);
        }
    }

    private BashClientLogConfig GetLogSettingsFromConfig(IConfigurationRoot config)
    {
        if (config == null)
        {
            return null;
        }

        // Colon is the configuration path separator, giving "Log:bash", the bash subsection of
        // Log.
        var logConfigKey = $"{LogSettingsRootPath}:{BashClientLogSettingsKey}";

        return GetSectionObject<BashClientLogConfig>(config, logConfigKey);
    }

    /// <summary>
    /// Returns a bound instance when the section exists and default(T), null for classes, when it
    /// does not. Bind sets only keys present in the section, so other properties keep their
    /// initializer defaults.
    /// </summary>
    private T GetSectionObject<T>(IConfiguration config, string key)
        where T : new()
    {
        var retVal = new T();

        var configSection = config.GetSection(key);
        if (!configSection.Exists())
        {
            _logger.Info("Logger settings for Bash client not found in config file.");
            return default(T);
        }

        configSection.Bind(retVal);

        return retVal;
    }
}

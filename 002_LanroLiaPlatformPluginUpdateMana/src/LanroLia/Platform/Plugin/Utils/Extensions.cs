/*
 * Logging and version helpers. LogError writes a title line followed by a JSON dump of the
 * exception and the calling method's name. Serialization falls back from strict settings to
 * default settings, and then to a reduced message-and-stack object whenever the previous attempt
 * throws. MeasureTime hands back a disposable that logs when a timed block starts and how long it
 * took once it is disposed. ToVersion parses a version string after removing any build suffix that
 * follows a '+'.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using NLog;
using LanroLia.Utils;

namespace LanroLia.Platform.Plugin.Utils
{
    public static class Extensions
    {
        /// <summary>
        /// Tried first; IgnoreSerializableInterface makes the resolver write the exception's public
        /// properties instead of its ISerializable data, which is the only difference from the soft
        /// settings.
        /// </summary>
        private static readonly JsonSerializerSettings SerializerSettingsHard =
            new JsonSerializerSettings
            {
                Formatting = Formatting.Indented,
                NullValueHandling = NullValueHandling.Ignore,
                DefaultValueHandling = DefaultValueHandling.Ignore,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                ContractResolver = new DefaultContractResolver
                {
                    IgnoreSerializableInterface = true
                }
            };

        /// <summary>
        /// Used only when the hard settings throw; the default resolver serializes the exception
        /// through its ISerializable data.
        /// </summary>
        private static readonly JsonSerializerSettings SerializerSettingsSoft =
            new JsonSerializerSettings
            {
                Formatting = Formatting.Indented,
                NullValueHandling = NullValueHandling.Ignore,
                DefaultValueHandling = DefaultValueHandling.Ignore,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
            };

        /// <summary>
        /// The method name comes from CallerMemberName, so callers normally pass only the exception
        /// and an optional title.
        /// </summary>
        public static void LogError(this ILogger logger,
                                    Exception exc, string title = null,
                                    [CallerMemberName] string methodName = null)
        {
            var serializedException = SerializeException(exc, methodName);
            var sb = new StringBuilder(1024);
            // With no title the exception message becomes the first line; if both are null,
            // AppendLine writes an empty line.
            sb.AppendLine(title ?? exc?.Message);
            sb.Append(serializedException);
            logger.Error(sb.ToString());
        }

        private static string SerializeException(Exception exc, string methodName)
        {
            var message = new
            {
                Method = methodName,
                ExceptionType = exc?.GetType()
                                   .FullName,
                Exception = exc
            };

            var serializedException = "";
            try
            {
                serializedException = JsonConvert.SerializeObject(message, SerializerSettingsHard);
            }
            catch
            {
                try
                {
                    serializedException = JsonConvert.SerializeObject(message, SerializerSettingsSoft);
                }
                catch
                {
                    // Last resort, keeping only plain string fields so this attempt has nothing
                    // nested to fail on.
                    serializedException = JsonConvert.SerializeObject(
                        new
                        {
                            Method = methodName,
                            ExceptionType = exc?.GetType()
                                               .FullName,
                            ErrorMessage = exc.Message,
                            ErrorStackTrace = exc.StackTrace
                        }, Formatting.Indented);
                }
            }

            // JSON escapes line breaks inside strings such as stack traces; restoring them keeps
            // the log readable. \r\n is replaced first, because replacing \n first would leave a
            // literal \r before each break.
            return serializedException.Replace("\\r\\n", "\r\n")
                                      .Replace("\\n", "\n");
        }

        /// <summary>
        /// Meant for a using block: construction logs the start and disposal logs the elapsed time.
        /// </summary>
        public static IDisposable MeasureTime(this ILogger logger, string title)
        {
            return new TimeMeasurer(logger, title);
        }

        public static Version ToVersion(this string versionString)
        {
            // Uses the last '+', so "1.2.3+build.5" is cut to "1.2.3" before parsing.
            var buildSeparator = versionString.LastIndexOf('+');
            if (buildSeparator != -1)
            {
                versionString = versionString.Substring(0, buildSeparator);
            }

            // Version.TryParse leaves version null on failure, so an unparsable string makes this
            // return null rather than throw.
            _ = Version.TryParse(versionString, out var version);
            return version;
        }

        /// <summary>
        /// The Stopwatch field is a reference, so every copy of this struct, including the boxed
        /// one returned as IDisposable, reads the same running timer.
        /// </summary>
        private struct TimeMeasurer : IDisposable
        {
            private readonly ILogger _logger;
            private readonly Stopwatch _sw;
            private readonly string _title;

            public TimeMeasurer(ILogger logger, string title)
            {
                logger.Info(title + ". Started...");
                this._logger = logger;
                this._title = title;
                _sw = Stopwatch.StartNew();
            }

            public void Dispose()
            {
                _sw.Stop();
                _logger.Info($"{_title}. Finished in {_sw.Elapsed}");
            }
        }
    }
}

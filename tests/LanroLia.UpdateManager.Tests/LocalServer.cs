/*
 * Provides two loopback helpers for tests. LocalServer is an HttpListener on a free port whose
 * background Serve loop stores every POST body in Posted and answers every other request with the
 * current Config text. LogCapture adds an NLog memory target for matching loggers for as long as
 * it lives. Both stop their work on Dispose.
 */
using System.Collections.Concurrent;
using System.Net;
using NLog;
using NLog.Targets;

namespace LanroLia.UpdateManager.Tests
{
    /// <summary>An HTTP listener on loopback: serves a config and records the bodies posted to it.</summary>
    public sealed class LocalServer : IDisposable
    {
        private readonly HttpListener _listener = new();

        public LocalServer()
        {
            Url = $"http://127.0.0.1:{ProgramRun.FreePort()}/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            Task.Run(Serve);
        }

        public string Url { get; }

        public string Config { get; set; } = string.Empty;

        /// <summary>
        /// A concurrent queue, because Serve enqueues on a thread-pool thread while tests read.
        /// </summary>
        public ConcurrentQueue<string> Posted { get; } = new();

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    // GetContextAsync throws once Dispose closes the listener, and returning here
                    // is how the loop ends.
                    return;
                }

                if (context.Request.HttpMethod == "POST")
                {
                    using var reader = new StreamReader(context.Request.InputStream);
                    Posted.Enqueue(reader.ReadToEnd());
                }
                else
                {
                    // Config is read on each request, so setting it after start changes what later
                    // GETs receive.
                    var body = System.Text.Encoding.UTF8.GetBytes(Config);
                    context.Response.OutputStream.Write(body);
                }

                context.Response.Close();
            }
        }

        public void Dispose() => _listener.Close();
    }

    /// <summary>Keeps the messages that the named loggers write while it lives.</summary>
    public sealed class LogCapture : IDisposable
    {
        private readonly MemoryTarget _target = new("capture") { Layout = "${message}" };

        public LogCapture(string loggerNamePattern)
        {
            LanroLia.Common.Log.PlatformLogManager.GetDefaultLogger();
            // Routes every level from Trace to Fatal, for loggers matching the pattern such as
            // "*AutoUpdater", to the memory target. ReconfigExistingLoggers makes loggers that
            // already exist follow the new rule.
            LogManager.Configuration.AddRule(LogLevel.Trace, LogLevel.Fatal, _target, loggerNamePattern);
            LogManager.ReconfigExistingLoggers();
        }

        /// <summary>
        /// ToArray takes a snapshot of the logs before scanning, since loggers may append while the
        /// test reads.
        /// </summary>
        public bool Contains(string text) => _target.Logs.ToArray().Any(l => l.Contains(text));

        public void Dispose()
        {
            LogManager.Configuration.RemoveTarget(_target.Name);
            LogManager.ReconfigExistingLoggers();
        }
    }
}

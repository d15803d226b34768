/*
 * Checks what a start does to the machine and to the plug-in state. With demo 1.1.0 published over
 * an installed 1.0.0, a start writes the source list, loads both versions and reaches Done, and a
 * second start keeps the certificate from the first. A product config with a missing key or a bad
 * value leaves the state Failed with the reason.
 */
using System.Text.Json.Nodes;
using Xunit;

namespace LanroLia.UpdateManager.Tests
{
    /// <summary>Start of the program (issue "Start the program").</summary>
    public class StartTests : HostTest
    {
        [Fact]
        public void StartWritesSourceListsAndCertificateLoadsVersionsAndReachesReady()
        {
            Host.Publish("lanrolia-demo", "1.1.0");
            Host.Install("lanrolia-demo", "1.0.0");
            var certificate = Host.Root + "/certificates/miverel_update_manager.pfx";

            using (var run = new ProgramRun())
            {
                Assert.Equal("Done", run.State());
                // Both origins name the same list file and source line, yet the file holds that
                // line only once.
                Assert.Equal(new[] { Host.SourceLine }, File.ReadAllLines(Host.ListFile));
                // Index 1 is the demo origin, which is second in the product config.
                var demo = run.Get("api/v2/updates").GetProperty("origins")[1].GetProperty("packages")[0];
                Assert.Equal("1.0.0", demo.GetProperty("installedVersion").GetString());
                Assert.Equal("1.1.0", demo.GetProperty("availableVersion").GetString());
            }

            var issued = File.ReadAllBytes(certificate);
            using (new ProgramRun())
            {
            }

            // Byte equality shows the second start reused the certificate instead of issuing a new
            // one.
            Assert.Equal(issued, File.ReadAllBytes(certificate));
        }

        [Theory]
        [InlineData("NotificationUrl", null, "NotificationUrl")]
        [InlineData("CheckPeriod", "daily", "'daily' can't be converted to integer")]
        public void InvalidProductConfigLeavesPluginFailedWithReason(string key, string value, string reason)
        {
            // For NotificationUrl the key is removed and the null value goes unused; otherwise the
            // demo origin's CheckPeriod becomes "daily".
            using var run = new ProgramRun(productConfig: config =>
            {
                if (key == "NotificationUrl")
                {
                    config.Remove(key);
                }
                else
                {
                    config["Origins"][1][key] = value;
                }
            });

            var state = run.Get("api/v2/status/state");
            Assert.Equal("Failed", state.GetProperty("state").GetString());
            Assert.Contains(reason, state.GetProperty("errorMessage").GetString());
        }
    }
}

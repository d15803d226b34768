/*
 * Checks the rules the package jobs rest on by calling the helpers directly, with no ProgramRun or
 * apt repository. It covers reading apt-show-versions style lines into versions limited to the
 * selected names, which apt update errors make the validator throw, the bash log target built from
 * configuration, and upgrade detection that ignores build metadata. Only the logging test touches
 * shared state, the global NLog configuration, and it removes what it added.
 */
using LanroLia.Platform.Plugin.UpdateManager.Helpers;
using LanroLia.Platform.Plugin.UpdateManager.Helpers.Logging;
using LanroLia.Platform.Plugin.UpdateManager.Updater;
using LanroLia.Platform.Plugin.UpdateManager.Updater.Types;
using LanroLia.Platform.Plugin.UpdateManager.Validators;
using LanroLia.Utils.Linux;
using Microsoft.Extensions.Configuration;
using NLog;
using NLog.Targets;
using Xunit;

namespace LanroLia.UpdateManager.Tests
{
    /// <summary>Rules that the package jobs rest on, without a host.</summary>
    public class RuleTests
    {
        [Fact]
        public void PackageParserReadsAptShowVersionsOutput()
        {
            // The lines cover an upgradeable package, an up-to-date one ending in CRLF, one
            // outside the selection, one whose versions have no dot, and one with too few fields.
            var output = "lanrolia-demo:all/unknown 1.0.0 upgradeable to 1.1.0\n"
                         + "lanrolia-tool:amd64/bookworm 3.0.0 uptodate\r\n"
                         + "unselected:all/unknown 2.0.0 upgradeable to 2.1.0\n"
                         + "nodot:all/unknown 10 upgradeable to 11\n"
                         + "short 1.0\n";

            var versions = new PackageParser().ConvertToListPackageVersion(output, new List<string> { "lanrolia-demo", "lanrolia-tool", "nodot", "short" });

            // Exactly two results come back, in this order: "uptodate" gives the installed version
            // as the available one, and the unselected, dotless and short lines are dropped.
            Assert.Collection(versions,
                v => Assert.Equal(("lanrolia-demo", "1.0.0", "1.1.0"), (v.PackageName, v.InstalledVersion, v.AvailableVersion)),
                v => Assert.Equal(("lanrolia-tool", "3.0.0", "3.0.0"), (v.PackageName, v.InstalledVersion, v.AvailableVersion)));
        }

        [Fact]
        public void AptOutputValidatorFailsOnlyForConfiguredHttpRepositoryErrors()
        {
            var validator = new AptOutputValidator(new List<string>
            {
                "deb http://localhost:8080/debian/ stable main",
                "deb [trusted=yes] file:/tmp/lanrolia-repo ./"
            });

            // The error for the file repository and the error for an http address outside the list
            // both pass, so only configured http sources count.
            validator.ValidateAptUpdateOutput("Hit:1 http://localhost:8080/debian stable InRelease\nErr:2 file:/tmp/lanrolia-repo ./ Packages\nErr:3 http://localhost:9999/other stable InRelease");
            // The configured source ends in "/debian/" while the output says "/debian", so the
            // match has to ignore that trailing slash.
            Assert.Throws<BashExecuteCommandException>(() => validator.ValidateAptUpdateOutput("Err:1 http://localhost:8080/debian stable InRelease\n  Connection failed"));
        }

        [Fact]
        public void BashLogFactoryAddsTheBashTargetWhenOnlyEnableLogsIsSet()
        {
            var config = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string> { ["Log:bash:EnableLogs"] = "true" }).Build();

            new BashLogFactory(config).InitLogger();

            // The target is fetched before cleanup, then its rules and the target leave the global
            // configuration so later tests don't log into it; the assertion runs last.
            var target = LogManager.Configuration.FindTargetByName<FileTarget>("bash_client");
            foreach (var rule in LogManager.Configuration.LoggingRules.Where(r => r.Targets.Contains(target)).ToList())
            {
                LogManager.Configuration.LoggingRules.Remove(rule);
            }
            LogManager.Configuration.RemoveTarget("bash_client");
            Assert.NotNull(target);
        }

        /// <summary>
        /// With build metadata dropped, 1.2.3 to 1.2.4 is an upgrade, +b1 to +b2 is the same
        /// version, and 1.2.4 to 1.2.3 is a downgrade.
        /// </summary>
        [Theory]
        [InlineData("1.2.3+abc", "1.2.4+def", true)]
        [InlineData("1.2.3+b1", "1.2.3+b2", false)]
        [InlineData("1.2.4", "1.2.3", false)]
        public void NewVersionIsAvailableComparesVersionsWithoutBuildMetadata(string installed, string available, bool expected)
        {
            var origin = new OriginPackage
            {
                SelectedPackagesWithVersion = new List<PackageVersions>
                {
                    new PackageVersions { PackageName = "lanrolia-demo", InstalledVersion = installed, AvailableVersion = available }
                }
            };

            Assert.Equal(expected, UpdateHelper.NewVersionIsAvailable(origin));
        }
    }
}

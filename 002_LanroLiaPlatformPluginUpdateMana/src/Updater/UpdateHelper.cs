/*
 * Helpers that write apt source list files for configured origins, build update DTOs from an
 * installed origin package, and decide whether any package has a newer parsed version.
 * AddSourceFiles works origin by origin under /etc/apt/, so files written before a failure stay
 * written.
 */
using NLog;
using LanroLia.Platform.Plugin.UpdateManager.DTO.Packages;
using LanroLia.Platform.Plugin.UpdateManager.Updater.Types;
using LanroLia.Platform.Plugin.Utils;

namespace LanroLia.Platform.Plugin.UpdateManager.Updater
{
    public static class UpdateHelper
    {
        /// <summary>
        /// Joined with SourcesListName by string concatenation, so the name may include a subfolder
        /// under /etc/apt/.
        /// </summary>
        private const string AptFolderPath = "/etc/apt/";
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        public static void AddSourceFiles(ConfigParamsDetails config)
        {
            _logger.Info("Update source lists for 'apt'");

            foreach (var origin in config.Origins)
            {
                if (string.IsNullOrEmpty(origin.SourcesListName))
                {
                    // Stops the whole loop; origins earlier in the list have already been written.
                    throw new Exception($"{nameof(origin.SourcesListName)} is not configured for origin {origin}.");
                }

                _logger.Info($"Adding source list for origin {origin}.");

                var filePath = AptFolderPath + origin.SourcesListName;
                // A new file receives every repository line; an existing one only receives lines
                // not already present exactly.
                if (!File.Exists(filePath))
                {
                    _logger.Info($"Creating file {filePath}");
                    var directory = Path.GetDirectoryName(filePath);
                    if (!Directory.Exists(directory))
                    {
                        _logger.Info($"Creating directory {directory}");
                        Directory.CreateDirectory(directory);
                    }

                    File.WriteAllLines(filePath, origin.Repositories);
                }
                else
                {
                    _logger.Info($"Configuration file '{filePath}' exists. Processing repositories.");
                    var repositories = File.ReadAllLines(filePath);
                    var newRepositories = origin.Repositories
                        .Where(newRepo => repositories.All(existingRepo => existingRepo != newRepo))
                        .ToArray();

                    _logger.Info(newRepositories.Length == 0 
                        ? $"No new repositories found for Origin {origin}." 
                        : $"{string.Join(',', newRepositories)} to be added for Origin {origin}.");

                    // An empty array appends nothing and leaves the file's content unchanged.
                    File.AppendAllLines(filePath, newRepositories);
                }

                _logger.Info($"Configuration file '{filePath}' has been updated: {Environment.NewLine}{File.ReadAllText(filePath)}");
            }
        }

        /// <summary>
        /// Takes Id, Name and PostUpdateScript from the package itself rather than from an
        /// AutoUpdaterOrigin.
        /// </summary>
        public static DtoOriginPackage GetDtoOriginPackage(OriginPackage origin)
        {
            return new DtoOriginPackage
            {
                Id = origin.Id,
                Name = origin.Name,
                PostUpdateScript = origin.PostUpdateScript,
                Packages = origin.SelectedPackagesWithVersion
                    .Select(package => new DtoPackageVersions
                    {
                        PackageName = package.PackageName,
                        AvailableVersion = package.AvailableVersion,
                        InstalledVersion = package.InstalledVersion
                    })
                    .ToList()
            };
        }

        public static bool NewVersionIsAvailable(OriginPackage originPackage)
        {
            // True as soon as one package qualifies; an empty package list gives false.
            return originPackage.SelectedPackagesWithVersion.Any(package =>
            {
                var availableVersion = package.AvailableVersion.ToVersion();
                var installedVersion = package.InstalledVersion.ToVersion();

                // A package whose version converts to null on either side is ignored, so
                // unparsable versions never trigger an install.
                return availableVersion != null
                       && installedVersion != null
                       && availableVersion > installedVersion;
            });
        }
    }
}

/*
 * Turns line-oriented package text into PackageVersions entries for a chosen set of packages.
 * Lines are split on CR or LF, and fields on single spaces. Lines are dropped when they have under
 * three fields, name an unlisted package, or give a version without a dot. Any exception is logged
 * with the package list and the raw input, and yields an empty list.
 */
using NLog;
using LanroLia.Platform.Plugin.UpdateManager.Updater.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanroLia.Platform.Plugin.UpdateManager.Helpers;

public class PackageParser
{
    private ILogger _logger = LogManager.GetCurrentClassLogger();

    private char DotChar = '.';

    public List<PackageVersions> ConvertToListPackageVersion(string input, List<string> requiredPackages)
    {
        try
        {
            var packageInfoArray = input.Split("\n\r".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            // Consecutive spaces produce empty fields and shift every later position.
            return packageInfoArray
                .Select(x => x.Split(" "))
                .Where(x => { return x.Length > 2 && requiredPackages.Contains(x[0].Split(':').First()); })
                .Select(x =>
                {
                    // For "pkg:arch 1.0 new x 2.0" the name is pkg, installed 1.0 and available
                    // 2.0. A field 2 of "uptodate", or fewer than five fields, makes available
                    // equal installed.
                    return new PackageVersions
                    {
                        PackageName = x[0].Split(':').First(),
                        InstalledVersion = x[1],
                        AvailableVersion = x[2] == "uptodate" ? x[1] : (x.Length > 4 ? x[4] : x[1]),
                    };
                })
                .Where(x => !string.IsNullOrEmpty(x.AvailableVersion) && x.AvailableVersion.Contains(DotChar) && !string.IsNullOrEmpty(x.InstalledVersion) && x.InstalledVersion.Contains(DotChar))
                .ToList();
        }
        catch (Exception ex)
        {
            _logger.Error($"ConvertToListPackageVersion failed with error: {ex.Message}" + Environment.NewLine + String.Join(',', requiredPackages) + Environment.NewLine + input);
            return new List<PackageVersions>();
        }
    }
}

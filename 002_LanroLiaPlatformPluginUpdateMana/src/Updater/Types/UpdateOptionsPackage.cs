/*
 * Pairs a package name with a list of service names, ServicesToStopWhileUpdate.
 */
using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.UpdateManager.Updater.Types;

public class UpdateOptionsPackage
{
    public string Package { get; set; }
    public List<string> ServicesToStopWhileUpdate { get; set; }
}

/*
 * Bound from the Log:bash configuration section; Log stays null when absent.
 */
#nullable disable

namespace LanroLia.Platform.Plugin.UpdateManager.Helpers.Logging;

public class BashClientLogConfig
{
    public bool EnableLogs { get; set; }

    public BashClientLogSettings Log { get; set; }
}

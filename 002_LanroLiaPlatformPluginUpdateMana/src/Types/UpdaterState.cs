/*
 * Updater lifecycle states, converted to DTO form by UpdaterStateMapper.
 */
namespace LanroLia.Platform.Plugin.UpdateManager.Types;

public enum UpdaterState
{
    None,

    Initialization,   
    Ready,

    Checking,
    Installing,

    Failed
}

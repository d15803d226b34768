/*
 * Keeps the updater's current state and its error message behind one lock and turns them into the
 * DTO returned to callers. UpdateState writes both values together, so a reader never pairs a new
 * state with an old message. GetDto maps the state, adds whether the reboot marker file exists,
 * and swaps Ready for Failed while the migration file is present.
 */
using System.IO;
using NLog;
using LanroLia.Platform.Plugin.UpdateManager.DTO.Packages;
using LanroLia.Platform.Plugin.UpdateManager.Mappers;

namespace LanroLia.Platform.Plugin.UpdateManager.Types;

public class StateInfo
{
    private object _syncObject = new();
    private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
    private const string REBOOT_REQUIRED_FILENAME = "/run/reboot-required";
    private const string MIGRATE_TO_PI_NAMES_FILE = "/opt/miverel/miverel-mgmt-scripts/migrate_to_pinames_settings.json";
    
    private UpdaterState _updaterState;
    private string _errorMessage;
    
    public UpdaterState UpdaterState
    {
        get
        {
            lock (_syncObject)
            {
                return _updaterState;
            }
        }
    }
    
    /// <summary>
    /// Passing no message stores null, so a state change without an error clears any earlier
    /// message.
    /// </summary>
    public void UpdateState(UpdaterState updaterState, string errorMessage = null)
    {
        _logger.Debug($"Change updater state, current value: '{_updaterState}', new value: '{updaterState}', errorMessage: '{errorMessage}'");
        lock (_syncObject)
        {
            _updaterState = updaterState;
            _errorMessage = errorMessage;
        }
    }

    public DtoStateInfo GetDto()
    {
        // Checked before taking the lock, so this file lookup never holds _syncObject.
        var isRebootRequired = IsRebootRequired();
        
        lock (_syncObject)
        {
            var dtoState = UpdaterStateMapper.From(_updaterState);

            // While the migration file exists, Ready is reported as Failed with a reboot notice,
            // so the page tells the user to reload instead of showing a finished update.
            if (File.Exists(MIGRATE_TO_PI_NAMES_FILE) && dtoState == DtoUpdaterState.Ready)
            {
                _logger.Debug($"Special case for an update from 1.3 to 1.4. Return 'Failed' state with error message about reboot");
                return new DtoStateInfo
                {
                    State = DtoUpdaterState.Failed,
                    ErrorMessage = ErrorMessages.UPDATE_COMPLETED_REBOOT_TRIGGERED_ERROR_MSG,
                    RebootRequired = isRebootRequired
                };
            }
            
            return new DtoStateInfo
            {
                State = dtoState,
                ErrorMessage = _errorMessage,
                RebootRequired = isRebootRequired
            };
        }
    }

    /// <summary>
    /// Static and lock-free: the answer depends only on whether REBOOT_REQUIRED_FILENAME exists at
    /// call time.
    /// </summary>
    public static bool IsRebootRequired()
    {
        return File.Exists(REBOOT_REQUIRED_FILENAME);
    }
}

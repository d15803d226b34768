/*
 * Translates the internal UpdaterState enum into its DTO counterpart.
 */
using LanroLia.Platform.Plugin.UpdateManager.DTO.Packages;
using LanroLia.Platform.Plugin.UpdateManager.Types;
using System;

namespace LanroLia.Platform.Plugin.UpdateManager.Mappers
{
    public static class UpdaterStateMapper
    {
        public static DtoUpdaterState From(UpdaterState updaterState)
        {
            // Each of the six named states maps to the same-named DtoUpdaterState. Any other
            // value, such as an out-of-range integer cast, throws NotImplementedException, so a
            // new UpdaterState member needs its own arm here.
            return updaterState switch
            {
                UpdaterState.None => DtoUpdaterState.None,
                UpdaterState.Initialization => DtoUpdaterState.Initialization,
                UpdaterState.Ready => DtoUpdaterState.Ready,
                UpdaterState.Checking => DtoUpdaterState.Checking,
                UpdaterState.Installing => DtoUpdaterState.Installing,
                UpdaterState.Failed => DtoUpdaterState.Failed,
                _ => throw new NotImplementedException(),
            };
        }
    }
}

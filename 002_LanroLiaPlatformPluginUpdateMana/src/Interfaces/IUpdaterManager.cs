/*
 * Contract for the updater: initialization with a platform, package listing and checking, and
 * configuration details. It also covers update requests returning an operation result, self-update
 * reporting through an out flag whether the service restarts, reboot, service restart and
 * progress.
 */
using LanroLia.Common;
using LanroLia.Common.DTO;
using LanroLia.Platform.Plugin.UpdateManager.DTO.Packages;
using LanroLia.Platform.Plugin.UpdateManager.Updater.Types;
using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.UpdateManager.Interfaces;

public interface IUpdaterManager
{
    void Initialize(IPlatform platform);
    DtoPackagesInfo GetPackages();

    List<OriginPackage> GetOriginPackages();
    List<OriginPackage> CheckPackages();

    ConfigParamsDetails GetConfigDetails();

    DtoOperationResult UpdatePackages(DtoUpdatePackagesSettings settings);

    DtoOperationResult UpdateYourself(out bool serviceWillBeRestarted);
    void Reboot();
    void RestartService(string updaterServiceName);

    DtoUpdateProgress GetProgress();
}

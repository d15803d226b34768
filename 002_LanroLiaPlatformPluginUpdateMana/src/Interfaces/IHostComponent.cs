/*
 * Contract for host operations: package info queries and refresh, installs, scripts, reboot and
 * service restart.
 */
namespace LanroLia.Platform.Plugin.UpdateManager.Interfaces;

public interface IHostComponent
{
    string GetPackageInfo();
    void InstallPackage(string packageName, string version);
    void UpdatePackageInfo();
    void InstallPackageByScheduler(string packageName);
    void ExecuteScript(string scriptPath);
    void Reboot();
    void RestartService(string serviceName);
}

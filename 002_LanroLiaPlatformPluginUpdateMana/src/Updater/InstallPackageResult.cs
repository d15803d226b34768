using LanroLia.Platform.Plugin.UpdateManager.DTO.Packages;

namespace LanroLia.Platform.Plugin.UpdateManager.Updater;

// Результат установки пакета (отдельно для каждого пакета)
internal class InstallPackageResult
{
    // DTO пакета
    public DtoPackageVersions Package { get; set; }

    // Результат установки пакета: true / false
    public bool Installed { get; set; }

    // Сообщение об ошибке (в случае Installed == false). Иначе - null
    public string ErrorMessage { get; set; }
}

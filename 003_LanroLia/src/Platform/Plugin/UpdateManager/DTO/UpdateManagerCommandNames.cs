namespace LanroLia.Platform.Plugin.UpdateManager.DTO;
/// <summary>
/// Командные имена для взаимодействия с обновлением системы
/// </summary>
public static class UpdateManagerCommandNames
{
    /// <summary>
    /// Команда для получения списка пакетов
    /// </summary>
    public const string GetPackages = "GetPackages";

    /// <summary>
    /// Команда для проверки и поиска обновлений пакетов
    /// </summary>
    public const string CheckPackages = "CheckPackages";

    /// <summary>
    /// Команда для установки доступных обновлений 
    /// </summary>
    public const string InstallUpdatersAvailableVersions = "InstallUpdatersAvailableVersions";

    /// <summary>
    /// Команда для обновления выбранных пакетов
    /// </summary>
    public const string UpdatePackages = "UpdatePackages";

    /// <summary>
    /// Команда для получения состояния обновления
    /// </summary>
    public const string GetState = "GetState";

    /// <summary>
    /// Команда для получения прогресса обновления
    /// </summary>
    public const string GetProgress = "GetProgress";
}

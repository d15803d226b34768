using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.UpdateManager.DTO.Packages
{
    /// <summary>
    /// Содержит информацию о версии пакета
    /// </summary>
    public class DtoPackageVersions : DtoBase
    {
        /// <summary>
        /// Получает или задает название пакета
        /// </summary>
        public string PackageName { get; set; }

        /// <summary>
        /// Получает или задает установленную версию пакета
        /// </summary>
        public string InstalledVersion { get; set; }

        /// <summary>
        /// Получает или задает доступную версию для обновления
        /// </summary>
        public string AvailableVersion { get; set; }
    }
}

using LanroLia.DTO;
using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.UpdateManager.DTO.Packages
{
    /// <summary>
    /// Представляет параметры обновления пакетов системы
    /// </summary>
    public class DtoUpdatePackagesSettings : DtoBase
    {
        /// <summary>
        /// Получает или задает признак необходимости перезагрузки после обновления
        /// </summary>
        public bool PerformRebootIfRequired { get; set; }

        /// <summary>
        /// Получает или задает признак ожидания запуска всех установленных сервисов
        /// </summary>
        public bool WaitForServices { get; set; }

        /// <summary>
        /// Получает или задает список источников для обновления
        /// </summary>
        public List<DtoOriginPackage> Origins { get; set; }
    }
}

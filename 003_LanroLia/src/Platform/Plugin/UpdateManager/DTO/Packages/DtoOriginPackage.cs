using LanroLia.DTO;
using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.UpdateManager.DTO.Packages
{
    /// <summary>
    /// Представляет информацию о пакетах, относящихся к одному источнику
    /// </summary>
    public class DtoOriginPackage : DtoBase
    {
        /// <summary>
        /// Получает или задает уникальный идентификатор источника
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Получает или задает название источника
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Получает или задает список пакетов, относящихся к данному источнику
        /// </summary>
        public IList<DtoPackageVersions> Packages { get; set; }

        /// <summary>
        /// Получает или задает пост-обновляющий скрипт для данного источника.
        /// </summary>
        public string PostUpdateScript { get; set; }
    }
}

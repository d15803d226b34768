using LanroLia.DTO;
using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.UpdateManager.DTO.Packages
{
    /// <summary>
    /// Содержит информацию о пакетах, доступных для установки
    /// </summary>
    public class DtoPackagesInfo : DtoBase
    {
        /// <summary>
        /// Получает или задает список источников пакетов
        /// </summary>
        public IList<DtoOriginPackage> Origins { get; set; }
    }
}

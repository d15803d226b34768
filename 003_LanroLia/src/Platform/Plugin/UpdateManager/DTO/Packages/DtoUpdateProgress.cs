using LanroLia.DTO;
using System.Text.Json.Serialization;

namespace LanroLia.Platform.Plugin.UpdateManager.DTO.Packages
{
    /// <summary>
    /// Состояние выполняемой операции
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum DtoProgressState
    {
        /// <summary>
        /// Операция выполняется
        /// </summary>
        InProgress = 0,
        /// <summary>
        /// Операция завершена
        /// </summary>
        Complete,
    };

    /// <summary>
    /// Содержит информацию о прогрессе установки пакетов:
    /// - при любом состоянии - прогресс обновления устанавливается в процентах (PercentComplete)
    /// </summary>
    public class DtoUpdateProgress : DtoBase
    {
        /// <summary>
        /// Получает или задает проценты завершения операции [0..100]
        /// </summary>
        public int PercentComplete { get; set; }
        /// <summary>
        /// Получает или задает состояние выполнения операции
        /// </summary>
        public DtoProgressState State { get; set; }
    }
}

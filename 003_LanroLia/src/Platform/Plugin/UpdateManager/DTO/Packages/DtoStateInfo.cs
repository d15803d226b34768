using LanroLia.DTO;
using System.Text.Json.Serialization;

namespace LanroLia.Platform.Plugin.UpdateManager.DTO.Packages
{
    /// <summary>
    /// Состояние системы обновления
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum DtoUpdaterState
    {
        /// <summary>
        /// Неопределенное состояние (не инициализировано).
        /// </summary>
        None,
        /// <summary>
        /// Состояние ожидания инициализации.
        /// </summary>
        Initialization,
        /// <summary>
        /// Состояние готовности.
        /// </summary>
        Ready,
        /// <summary>
        /// Состояние проверки обновления.
        /// </summary>
        Checking,
        /// <summary>
        /// Состояние обновления.
        /// </summary>
        Installing,
        /// <summary>
        /// Состояние ошибки с возможностью отката.
        /// </summary>
        Failed
    }

    /// <summary>
    /// Информация о состоянии системы обновления
    /// </summary>
    public class DtoStateInfo : DtoBase
    {
        /// <summary>
        /// Состояние обновления
        /// </summary>
        public DtoUpdaterState State { get; set; }
        /// <summary>
        /// Получает или задает признак, требуется ли перезагрузка после обновления:
        /// false – перезагрузка не требуется, 
        /// true – перезагрузка требовалась, но не была выполнена
        /// </summary>
        public bool RebootRequired { get; set; }
        /// <summary>
        /// Получает или задает сообщение об ошибке
        /// </summary>
        public string ErrorMessage { get; set; }
    }
}

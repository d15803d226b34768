// Stand-in for the vendor platform: JSON serialization helper.
using Newtonsoft.Json;

namespace LanroLia.Utils.Serialization
{
    /// <summary>JSON serialization helper.</summary>
    public static class JsonSerializationHelper
    {
        /// <summary>Serializes <paramref name="value"/> to indented JSON.</summary>
        public static string ToJsonNew(object value)
        {
            return JsonConvert.SerializeObject(value, Formatting.Indented);
        }
    }
}

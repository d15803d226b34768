// Stand-in for the vendor platform: JSON form of exceptions returned by the REST controllers.
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LanroLia.Common.InterfaceProvider.Rest
{
    /// <summary>
    /// Writes an exception as { "type", "message" }; System.Text.Json cannot write a thrown
    /// exception by itself (its TargetSite is not serializable).
    /// </summary>
    internal sealed class ExceptionJsonConverter : JsonConverterFactory
    {
        public override bool CanConvert(Type typeToConvert)
        {
            return typeof(Exception).IsAssignableFrom(typeToConvert);
        }

        public override JsonConverter CreateConverter(Type typeToConvert, JsonSerializerOptions options)
        {
            return (JsonConverter)Activator.CreateInstance(typeof(Converter<>).MakeGenericType(typeToConvert));
        }

        private sealed class Converter<T> : JsonConverter<T>
            where T : Exception
        {
            public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            {
                throw new NotSupportedException("Exceptions are not read from JSON.");
            }

            public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
            {
                writer.WriteStartObject();
                writer.WriteString(Name("Type", options), value.GetType().FullName);
                writer.WriteString(Name("Message", options), value.Message);
                writer.WriteEndObject();
            }

            private static string Name(string name, JsonSerializerOptions options)
            {
                return options.PropertyNamingPolicy?.ConvertName(name) ?? name;
            }
        }
    }
}

/*
 * Serializes any object to indented JSON with System.Text.Json, reusing one shared options
 * instance, and prefixes a newline so the JSON starts on a fresh line.
 */
using LanroLia.Platform.Plugin.UpdateManager.Updater.Types;
using System.Text.Encodings.Web;
using System.Text.Json;
using System;

namespace LanroLia.Platform.Plugin.UpdateManager.Helpers
{
    public static class JsonSerializeHelper
    {
        static readonly JsonSerializerOptions JsonSerializerOptions = new JsonSerializerOptions()
        {
            WriteIndented = true
        };

        public static string FriendlySerialize(object serializeObject) => Environment.NewLine + JsonSerializer.Serialize(serializeObject, JsonSerializerOptions);
    }
}

/*
 * Update outcome with two values, written as "success" or "failed" by both data-contract and
 * Newtonsoft.Json serialization.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanroLia.Platform.Plugin.UpdateManager.Updater;

[DataContract]
[JsonConverter(typeof(StringEnumConverter))]
internal enum UpdateEventStatusEnum
{
    [EnumMember(Value = "success")]
    SUCCESS,
    [EnumMember(Value = "failed")]
    FAILED,
}

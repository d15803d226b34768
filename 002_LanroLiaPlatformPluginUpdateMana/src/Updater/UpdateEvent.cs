/*
 * Data-contract shape of an update event: outcome status, upgradable and new version strings, and
 * error text, each under a snake_case member name.
 */
using System.Runtime.Serialization;

namespace LanroLia.Platform.Plugin.UpdateManager.Updater;

[DataContract]
internal class UpdateEvent
{
    [DataMember(Name = "status")]
    public UpdateEventStatusEnum Status;

    [DataMember(Name = "upgradable_version")]
    public string UpgradableVersion;
    
    [DataMember(Name = "new_version")]
    public string NewVersion;
    
    [DataMember(Name = "error")]
    public string Error;
}

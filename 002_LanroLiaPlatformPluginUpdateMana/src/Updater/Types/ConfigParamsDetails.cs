/*
 * Per-product configuration deserialized from the ProductId/ConfigId JSON file; Updater reads
 * Origins for repositories and package lists, and UpdaterOriginId to find the origin holding the
 * updater itself.
 */
using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.UpdateManager.Updater.Types;

public class ConfigParamsDetails
{
    public string Description { get; set; }
    public string ProductId { get; set; }
    public string ConfigId { get; set; }
    public string CertPath { get; set; }
    public string CertUser { get; set; }
    public string StartupScript { get; set; }
    public string RestApi { get; set; }
    public int RestPort { get; set; }
    public string NotificationUrl { get; set; }
    public string UpdaterOriginId { get; set; }
    public string UpdaterServiceName { get; set; }
    public List<OriginPackage> Origins { get; set; }
}

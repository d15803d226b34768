/*
 * Request body shape pairing one origin id with its package entries.
 */
using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.UpdateManager.RequestTypes;

internal class OriginInfo
{
    public string Id { get; set; }
    public List<PackagesInfo> Packages { get; set; } = new();
}

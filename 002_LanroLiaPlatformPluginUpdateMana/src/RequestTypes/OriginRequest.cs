/*
 * Request body wrapper holding a list of origins, empty by default.
 */
using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.UpdateManager.RequestTypes;

internal class OriginRequest
{
    public List<OriginInfo> Origins { get; set; } = new();
}

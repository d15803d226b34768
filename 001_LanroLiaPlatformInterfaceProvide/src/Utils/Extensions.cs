/*
 * Extension helpers for the REST layer: choosing the API port for a request, starting a plugin
 * command through the management component, and saving an uploaded file under the web root.
 */
using Microsoft.AspNetCore.Http;
using LanroLia.Common.Command;
using LanroLia.Common.Data.Model.Platform;
using LanroLia.Common.DTO;
using LanroLia.Common.Log.Extensions;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Common;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Components;
using LanroLia.Platform.InterfaceProvider.UpdateManager.DataServices;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Models;
using LanroLia.Utils;
using System;
using System.IO;

namespace LanroLia.Platform.InterfaceProvider.UpdateManager.Utils
{
    public static class Extensions
    {
        /// <summary>
        /// HTTPS requests get API_SSL_port and all others get API_port, both read from the shared
        /// settings published by LoadSettings.
        /// </summary>
        public static int GetApiPort(this HttpRequest request)
        {
            return request.IsHttps
                  ? Singleton<UpdateManagerSharedDataProvider>.Instance.Settings.API_SSL_port
                  : Singleton<UpdateManagerSharedDataProvider>.Instance.Settings.API_port;
        }

        public static AsyncResult ExecuteCommandAsync(this UpdateManagerManagementComponent updateManagerComponent, string pluginCommandName, params object[] args)
        {
            TaskModel taskModel = updateManagerComponent.ExecutePluginCommandAsync(pluginCommandName, args);
            // A null TaskModel gives an AsyncResult with a null id instead of throwing.
            return new AsyncResult(taskModel?.Id);
        }

        /// <summary>
        /// The result path is webRootPath/Temp/&lt;tempDirName or a random name&gt;/&lt;random file
        /// name&gt;. The upload's own name and extension are dropped, and passing the same
        /// tempDirName puts several files in one directory.
        /// </summary>
        public static string CopyToTempLocation(this IFormFile file, string webRootPath, string tempDirName = null)
        {
            string tempDir = tempDirName ?? Path.GetRandomFileName();
            string packageName = Path.GetRandomFileName();
            string tempDirPath = Path.Combine(webRootPath, "Temp", tempDir);
            string localPath = Path.Combine(tempDirPath, packageName);
            // CreateDirectory creates the whole chain, including Temp, and does nothing when it
            // already exists.
            Directory.CreateDirectory(tempDirPath);

            using (var fileStream = File.Create(localPath))
            {
                file.CopyTo(fileStream);
            }

            return localPath;
        }
    }
}

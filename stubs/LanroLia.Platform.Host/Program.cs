// Stand-in for the vendor platform's host program: creates the platform, loads the update manager
// plug-in, starts its REST provider and stops both on Ctrl+C or SIGTERM.
using System.Runtime.InteropServices;
using LanroLia.Core;
using LanroLia.Platform.InterfaceProvider.UpdateManager;
using LanroLia.Platform.Plugin.UpdateManager;

var platform = new CorePlatform(args);
var plugin = new UpdateManagerManagementPlugin();
if (!platform.LoadPlugin(plugin))
{
    Console.Error.WriteLine($"Plug-in initialization failed: {plugin.InitializationException?.Message}");
}

var provider = new UpdateManagerInterfaceProvider();
provider.Start(platform);
Console.WriteLine("Update manager is running. Press Ctrl+C to stop.");

using var stop = new ManualResetEventSlim();
using var sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, context =>
{
    context.Cancel = true;
    stop.Set();
});
Console.CancelKeyPress += (_, e) =>
{
    e.Cancel = true;
    stop.Set();
};
stop.Wait();

provider.Stop();
plugin.Dispose();

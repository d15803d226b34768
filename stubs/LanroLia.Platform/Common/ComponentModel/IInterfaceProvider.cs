// Stand-in for the vendor platform: an interface provider.
namespace LanroLia.Common.ComponentModel.InterfaceProvider
{
    /// <summary>A component that exposes the platform through a protocol.</summary>
    public interface IInterfaceProvider
    {
        NLog.ILogger Logger { get; }

        ComponentInfo Info { get; }

        void Start(IPlatform platform);

        void Stop();
    }
}

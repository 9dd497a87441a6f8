/*
 * Bundles the layer provider and the MaterialX provider. The parameterless constructor gives both
 * providers no server. The other constructor builds one IPC server and hands that same instance to
 * both providers.
 */
using UsdDataConverter.Enums;

namespace UsdDataConverter.Models.IPC
{
    internal class IpcDataProviders
    {
        public IpcDataProviders()
        {
            LayerProvider = new LayerProvider();
            MaterialXProvider = new MaterialXProvider();
        }

        public IpcDataProviders(string tcpAddress, UsdDataFormat dataFormat)
        {
            // The tcpAddress and format checks happen inside ConstructRprIpcServer, before either
            // provider is created.
            var server = IpcServerWrapper.ConstructRprIpcServer(tcpAddress, dataFormat);
            LayerProvider = new LayerProvider(server);
            MaterialXProvider = new MaterialXProvider(server);
        }

        public LayerProvider LayerProvider { get; }

        public MaterialXProvider MaterialXProvider { get; }
    }
}

// Stand-in for the USD viewer's IPC server of the USD.NET binding (pxr.RprIpcServer, not served
// by any registry): it keeps the layers, each with a stage of its own, and the materials that the
// converter hands it.
using System.Collections.Generic;

namespace pxr
{
    public class SWIGTYPE_p_unsigned_char { }

    public class RprIpcServer
    {
        private readonly Listener _listener;
        private readonly Dictionary<string, Layer> _layers = new Dictionary<string, Layer>();
        private readonly Dictionary<string, byte[]> _materials = new Dictionary<string, byte[]>();

        public RprIpcServer(Listener listener, string address, LayerFormat layerFormat)
        {
            _listener = listener;
            Address = address;
            LayerFormat = layerFormat;
        }

        internal string Address { get; }
        internal LayerFormat LayerFormat { get; }

        public Layer AddLayer(string layerPath, bool isRoot)
        {
            var layer = new Layer(isRoot);
            lock (_layers) _layers[layerPath] = layer;
            return layer;
        }

        public void OnLayerEdit(string layerPath, Layer layer)
        {
            lock (_layers) _layers[layerPath] = layer;
        }

        public void RemoveLayer(string layerPath)
        {
            lock (_layers) _layers.Remove(layerPath);
        }

        public void AddMaterial(string materialPath, StdUInt8Vector data)
        {
            lock (_layers) _materials[materialPath] = data.ToArray();
        }

        public abstract class Listener
        {
            public abstract bool ProcessCommand(string command, SWIGTYPE_p_unsigned_char payload, uint payloadSize);
        }

        public class Layer
        {
            private readonly UsdStage _stage = new UsdStage();
            internal Layer(bool isRoot) { IsRoot = isRoot; }
            internal bool IsRoot { get; }
            public UsdStage GetStageRefPtr() => _stage;
        }
    }
}

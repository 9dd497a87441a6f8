// Stand-in for the USD viewer's IPC server of the USD.NET binding (pxr.RprIpcServer, not served
// by any registry): it keeps the layers, each with a stage of its own, and the materials that the
// converter hands it, and serves them on its loopback address (tcp://127.0.0.1:<port>). A viewer
// that connects gets every layer as .usda text and every material, then each layer it is told was
// edited, each added material and each removed layer. A message is a kind byte ('L' layer,
// 'M' material, 'R' removed layer), the name as a length-prefixed string, then the Int32 length
// of the data and the data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace pxr
{
    public class SWIGTYPE_p_unsigned_char { }

    public class RprIpcServer
    {
        private readonly Dictionary<string, Layer> _layers = new Dictionary<string, Layer>();
        private readonly Dictionary<string, byte[]> _materials = new Dictionary<string, byte[]>();
        private readonly List<Stream> _viewers = new List<Stream>();
        private readonly TcpListener _tcpListener;

        public RprIpcServer(Listener listener, string address, LayerFormat layerFormat)
        {
            var uri = new Uri(address);
            _tcpListener = new TcpListener(IPAddress.Parse(uri.Host), uri.Port);
            _tcpListener.Start();
            new Thread(AcceptViewers) { IsBackground = true, Name = "RprIpcServer " + address }.Start();
        }

        public Layer AddLayer(string layerPath, bool isRoot)
        {
            var layer = new Layer();
            lock (_layers) _layers[layerPath] = layer;
            return layer;
        }

        public void OnLayerEdit(string layerPath, Layer layer)
        {
            lock (_layers)
            {
                _layers[layerPath] = layer;
                SendToViewers('L', layerPath, Encoding.UTF8.GetBytes(layer.GetStageRefPtr().ToUsda()));
            }
        }

        public void RemoveLayer(string layerPath)
        {
            lock (_layers)
            {
                _layers.Remove(layerPath);
                SendToViewers('R', layerPath, new byte[0]);
            }
        }

        public void AddMaterial(string materialPath, StdUInt8Vector data)
        {
            lock (_layers)
            {
                _materials[materialPath] = data.ToArray();
                SendToViewers('M', materialPath, _materials[materialPath]);
            }
        }

        private void AcceptViewers()
        {
            while (true)
            {
                var viewer = _tcpListener.AcceptTcpClient().GetStream();
                lock (_layers)
                {
                    _viewers.Add(viewer);
                    foreach (var layer in _layers)
                        SendToViewers('L', layer.Key, Encoding.UTF8.GetBytes(layer.Value.GetStageRefPtr().ToUsda()), viewer);
                    foreach (var material in _materials)
                        SendToViewers('M', material.Key, material.Value, viewer);
                }
            }
        }

        /// <summary>Sends to every viewer, or to the one given; a viewer that has gone is dropped.</summary>
        private void SendToViewers(char kind, string name, byte[] data, Stream only = null)
        {
            foreach (var viewer in only == null ? _viewers.ToArray() : new[] { only })
            {
                try
                {
                    var writer = new BinaryWriter(viewer, Encoding.UTF8, true);
                    writer.Write((byte)kind);
                    writer.Write(name);
                    writer.Write(data.Length);
                    writer.Write(data);
                    writer.Flush();
                }
                catch (IOException)
                {
                    _viewers.Remove(viewer);
                }
            }
        }

        public abstract class Listener
        {
            public abstract bool ProcessCommand(string command, SWIGTYPE_p_unsigned_char payload, uint payloadSize);
        }

        public class Layer
        {
            private readonly UsdStage _stage = new UsdStage();
            public UsdStage GetStageRefPtr() => _stage;
        }
    }
}

/*
 * Creates the RPR IPC server for a TCP address, with the layer format derived from the chosen USD
 * data format. A nested listener that handles no commands is attached to it.
 */
using System;
using pxr;
using UsdDataConverter.Enums;

namespace UsdDataConverter.Models.IPC
{
    internal class IpcServerWrapper
    {
        public static RprIpcServer ConstructRprIpcServer(string tcpAddress, UsdDataFormat dataFormat)
        {
            // Rejects both null and empty addresses before any native server object is created.
            if (string.IsNullOrEmpty(tcpAddress))
                throw new ArgumentException("Can't use empty TcpAddress!");

            return new RprIpcServer(new Listener(), tcpAddress,
                dataFormat.ToLayerFormat());
        }

        private class Listener : RprIpcServer.Listener
        {
            public override bool ProcessCommand(string command, SWIGTYPE_p_unsigned_char payload,
                uint payloadSize)
            {
                // Returns false for every command, whatever the payload and its size.
                return false;
            }
        }
    }
}

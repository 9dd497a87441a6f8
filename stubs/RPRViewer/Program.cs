// Stand-in for the USD viewer (a renderer, not available here): started like the real viewer with
// the IPC server's address as its argument, it connects, writes each layer (as <name>.usda) and
// each material it receives into RPR_VIEWER_DIR (else the current folder), prints a line for each,
// and runs until the server closes the connection, or for RPR_VIEWER_SECONDS seconds when set.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace RPRViewer
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 1 || !Uri.TryCreate(args[0], UriKind.Absolute, out var address))
            {
                Console.Error.WriteLine("usage: RPRViewer tcp://127.0.0.1:<port>");
                return 2;
            }

            var folder = Environment.GetEnvironmentVariable("RPR_VIEWER_DIR") ?? Directory.GetCurrentDirectory();
            if (int.TryParse(Environment.GetEnvironmentVariable("RPR_VIEWER_SECONDS"), out var seconds))
                new Thread(() => { Thread.Sleep(seconds * 1000); Environment.Exit(0); }) { IsBackground = true }.Start();

            using (var client = new TcpClient(address.Host, address.Port))
            using (var reader = new BinaryReader(client.GetStream(), Encoding.UTF8))
            {
                Console.WriteLine("connected to " + address);
                try
                {
                    while (true)
                    {
                        var kind = (char)reader.ReadByte();
                        var name = reader.ReadString();
                        var data = reader.ReadBytes(reader.ReadInt32());
                        var file = Path.Combine(folder, name.TrimStart('/') + (kind == 'M' ? "" : ".usda"));
                        Directory.CreateDirectory(Path.GetDirectoryName(file));
                        if (kind == 'R')
                            File.Delete(file);
                        else
                            File.WriteAllBytes(file, data);
                        Console.WriteLine($"{(kind == 'L' ? "layer" : kind == 'M' ? "material" : "removed")} {name}");
                    }
                }
                catch (EndOfStreamException)
                {
                    Console.WriteLine("server closed the connection");
                }
            }
            return 0;
        }
    }
}

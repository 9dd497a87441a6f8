using System;
using System.IO;
using Inventor;

namespace RadeonProRender.Tests
{
    /// <summary>Opens the sample and test documents in a new Inventor stand-in.</summary>
    internal static class Documents
    {
        public static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

        public static AssemblyDocument Open(string relativePath, int majorVersion = 27)
        {
            var application = new Application(majorVersion);
            application.FileLocations.FileLocationsFile = Path.Combine(Folder, "Samples", "Samples.ipj");
            return (AssemblyDocument)application.Documents.Open(Path.Combine(Folder, relativePath));
        }
    }
}

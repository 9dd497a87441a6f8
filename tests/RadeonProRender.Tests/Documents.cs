/*
 * Opens a document as an assembly in a newly created Application of the given major version, with
 * Samples/Samples.ipj as its project file and express mode requested. Folder is the test output
 * directory, which AddIn also copies its files from.
 */
using System;
using System.IO;
using Inventor;

namespace RadeonProRender.Tests
{
    /// <summary>Opens the sample and test documents in a new Inventor stand-in, in express mode.</summary>
    internal static class Documents
    {
        public static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

        public static AssemblyDocument Open(string relativePath, int majorVersion = 27)
        {
            var application = new Application(majorVersion);
            application.FileLocations.FileLocationsFile = Path.Combine(Folder, "Samples", "Samples.ipj");
            var options = application.TransientObjects.CreateNameValueMap();
            options.Add("ExpressModeBehavior", "OpenExpress");
            return (AssemblyDocument)application.Documents.OpenWithOptions(Path.Combine(Folder, relativePath), options);
        }
    }
}

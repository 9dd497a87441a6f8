/*
 * Prepares, once per test process, the surroundings the add-in expects when Inventor loads it, and
 * lets tests activate it and find its buttons. The static constructor runs before the first use of
 * any member, so APPDATA, the copied NLog.config and material library, and the registry entry
 * naming the viewer are all in place before any Activate call. Everything lives under one
 * temporary folder shared by every test, and with parallel runs turned off for the assembly, tests
 * use it one at a time.
 */
using System.IO;
using System.Linq;
using Inventor;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RadeonProRender.Tests
{
    /// <summary>
    /// The add-in as Inventor loads it: APPDATA points at a plugin folder holding NLog.config and the
    /// material library, and the registry names a viewer that records the address it was started with.
    /// </summary>
    internal static class AddIn
    {
        public static readonly string AppData = Path.Combine(Path.GetTempPath(), "RadeonProRender.Tests", "AppData");
        public static readonly string PluginFolder = Path.Combine(AppData, "Autodesk", "ApplicationPlugins", "RadeonProRender");
        public static readonly string ViewerLog = Path.Combine(AppData, "viewer.log");

        static AddIn()
        {
            System.Environment.SetEnvironmentVariable("APPDATA", AppData);
            Directory.CreateDirectory(PluginFolder);
            File.Copy(Path.Combine(Documents.Folder, "NLog.config"), Path.Combine(PluginFolder, "NLog.config"), true);
            Directory.CreateDirectory(Path.Combine(PluginFolder, "AdskMatLib"));
            File.Copy(Path.Combine(Documents.Folder, "AdskMatLib", "StandIn.mtlx"), Path.Combine(PluginFolder, "AdskMatLib", "StandIn.mtlx"), true);
            var viewer = Path.Combine(AppData, "viewer.sh");
            // The script appends its first argument as one line per start, so a test can count
            // viewer starts and read their addresses from ViewerLog.
            File.WriteAllText(viewer, $"#!/bin/sh\necho \"$1\" >> '{ViewerLog}'\n");
            System.Diagnostics.Process.Start("chmod", $"+x {viewer}").WaitForExit();
            Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\RPR\USDViewer", "UsdViewerExec", viewer);
        }

        public static StandardAddInServer Activate(Application application)
        {
            var addIn = new StandardAddInServer();
            addIn.Activate(new ApplicationAddInSite(application), true);
            return addIn;
        }

        /// <summary>
        /// Single throws unless exactly one button carries the name.
        /// </summary>
        public static ButtonDefinition Button(Application application, string name) =>
            application.CommandManager.ControlDefinitions.OfType<ButtonDefinition>().Single(b => b.DisplayName == name);
    }
}

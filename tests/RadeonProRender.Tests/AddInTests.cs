/*
 * Drives the add-in end to end against Inventor application objects: its ribbon panels or command
 * bar on activation and deactivation, export of a sample assembly to USD files, starting the
 * viewer, and saving settings. Each test makes its own Application, and the first use of AddIn
 * prepares the shared APPDATA folder and viewer registry entry. Some state outlives a single test:
 * the settings singleton, the registry, the log header and the viewer port counter. Tests
 * therefore set what they rely on and leave the viewer path as they found it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Inventor;
using Microsoft.Win32;
using RadeonProRender.Models.Actions;
using RadeonProRender.Models.Settings;
using RadeonProRender.Utilities;
using RadeonProRender.ViewModels;
using Xunit;

namespace RadeonProRender.Tests
{
    public class AddInTests
    {
        /// <summary>
        /// Flattens every ribbon, tab and panel into one "ribbon/tab/panel: control, control"
        /// string, so a whole layout compares as one array; a ribbon without panels adds nothing.
        /// </summary>
        private static string[] Panels(UserInterfaceManager userInterface) => userInterface.Ribbons
            .SelectMany(r => r.Value.RibbonTabs.SelectMany(t => t.Value.RibbonPanels.Select(p =>
                $"{r.Key}/{t.Key}/{p.DisplayName}: {string.Join(", ", p.CommandControls.Select(c => c.DisplayName))}")))
            .ToArray();

        [Fact]
        public void ActivateAddsThePanelsWithTheThreeButtonsAndDeactivateDeletesThem()
        {
            var application = new Application(27);
            var addIn = AddIn.Activate(application);

            Assert.Equal(new[]
            {
                "Part/id_TabTools/Radeon® ProRender: View USD, .usd, Settings",
                "Assembly/id_TabTools/Radeon® ProRender: View USD, .usd, Settings"
            }, Panels(application.UserInterfaceManager));
            // The header keeps the version of the first activation in this process, whichever test made it.
            Assert.Matches("Inventor version: 20(21|23)", File.ReadAllText(Path.Combine(AddIn.PluginFolder, "logs", "RadeonProRender.log")));

            addIn.Deactivate();
            Assert.Empty(Panels(application.UserInterfaceManager));

            // A later session is not the first load; the panels that Deactivate deleted come back.
            var laterSession = new Application(27);
            // Passing false marks the activation as not the first; a count of two means both the
            // Part and Assembly panels were built again.
            new StandardAddInServer().Activate(new ApplicationAddInSite(laterSession), false);
            Assert.Equal(2, Panels(laterSession.UserInterfaceManager).Length);
        }

        [Fact]
        public void OlderReleasesGetAZeroDocPanelAndTheClassicInterfaceACommandBar()
        {
            var inventor2021 = new Application(25);
            AddIn.Activate(inventor2021);
            Assert.StartsWith("ZeroDoc/id_TabTools/Radeon® ProRender: View USD", Panels(inventor2021.UserInterfaceManager)[0]);

            var classic = new Application(27);
            // Set before activation so that activation sees the traditional interface; the same
            // three controls then sit on one command bar, in ribbon order, and no panel is made.
            classic.UserInterfaceManager.InterfaceStyle = InterfaceStyleEnum.kTraditionalInterface;
            AddIn.Activate(classic);
            var commandBar = Assert.Single(classic.UserInterfaceManager.CommandBars);
            Assert.Equal(new[] { "View USD", ".usd", "Settings" }, commandBar.Controls.Select(c => c.DisplayName));
            Assert.Empty(Panels(classic.UserInterfaceManager));
        }

        [Fact]
        public void ExportWritesOneFilePerAssemblyAndTheMaterialX()
        {
            var root = Documents.Open("Samples/Robot.iam");
            // Documents.Open creates its own Application, so the test reaches it through the
            // document's lighting style.
            var application = (Inventor.Application)root.ActiveLightingStyle.Application;
            AddIn.Activate(application);
            // The settings instance is shared across tests, so the format is set here; with this
            // value the files end in .usd.
            ConvertDataSettings.Instance.UsdDataFormat = 0;
            // A fresh folder for each run; the export puts everything under a subfolder named
            // after the root assembly.
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

            Assert.True(UsdConverterAction.Export(application, root, folder));

            var rootFile = File.ReadAllText(Path.Combine(folder, "Robot", "Robot.usd"));
            Assert.Contains("prepend references = @./Arm/Arm.usd@</Assembly>", rootFile);
            // The dome keeps the sample's image-lighting rotation of 90 degrees with its scale of 2.
            var domeRow = Regex.Match(rootFile, @"def DomeLight ""environment""[^}]*xformOp:transform = \( \(([^,]+), ([^,]+), 0, 0\)");
            Assert.Equal(0, double.Parse(domeRow.Groups[1].Value, CultureInfo.InvariantCulture), 9);
            Assert.Equal("2", domeRow.Groups[2].Value);
            var armFile = File.ReadAllText(Path.Combine(folder, "Robot", "Arm", "Arm.usd"));
            Assert.Contains("def Xform \"p_Bolt_1\"", armFile);
            // A sub-assembly's material points back up to the root's resources.
            Assert.Contains("@../Robot.usd_resources/MaterialLibrary/Materials/Chrome.mtlx@", armFile);
            Assert.True(File.Exists(Path.Combine(folder, "Robot", "Robot.usd_resources", "MaterialLibrary", "Materials", "Chrome.mtlx")));
            var steel = File.ReadAllText(Path.Combine(folder, "Robot", "Robot.usd_resources", "MaterialLibrary", "Materials", "Steel.mtlx"));
            Assert.Contains("<surfacematerial name=\"Steel\"", steel);
            // Steel's MaterialX includes the library file that the setup in AddIn copied into the
            // plugin folder.
            Assert.Contains("AdskMatLib/StandIn.mtlx\" />", steel);
        }

        [Fact]
        public void ExportWithNoDocumentOrOfADrawingFindsNoAssembly()
        {
            var application = new Application(27);
            AddIn.Activate(application);
            Assert.False(new UsdConverterAction().ButtonAction(application, null));
            var drawing = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".idw");
            File.WriteAllText(drawing, "<drawing />");
            application.Documents.Open(drawing);

            Assert.False(new UsdConverterAction().ButtonAction(application, null));
        }

        [Fact]
        public void ViewUsdStartsTheViewerFromTheSettingsWithANewAddressEachSession()
        {
            // Deleted first because the log sits in the shared temporary folder and keeps lines
            // from earlier runs.
            File.Delete(AddIn.ViewerLog);
            var application = (Inventor.Application)Documents.Open("Samples/Robot.iam").ActiveLightingStyle.Application;
            AddIn.Activate(application);

            AddIn.Button(application, "View USD").Execute();
            AddIn.Button(application, "View USD").Execute();

            // The viewer script runs in its own process, so this polls for two lines, up to 100
            // times 100 ms, ten seconds in all.
            for (var i = 0; i < 100 && (!File.Exists(AddIn.ViewerLog) || File.ReadAllLines(AddIn.ViewerLog).Length < 2); i++)
                Thread.Sleep(100);
            // Sessions count up from port 1984 in this process; other tests may have taken some.
            var ports = File.ReadAllLines(AddIn.ViewerLog).Select(l => int.Parse(l.Substring("tcp://127.0.0.1:".Length))).OrderBy(p => p).ToArray();
            Assert.True(ports[0] >= 1984);
            // Two sessions in a row get neighbouring ports, e.g. 1984 then 1985 if no other test
            // took one.
            Assert.Equal(ports[0] + 1, ports[1]);
        }

        [Fact]
        public void SettingsAcceptedInTheDialogAreSavedAndReadBack()
        {
            AddIn.Activate(new Application(27));
            var viewModel = new SettingsMenuViewModel();
            viewModel.LightingSettings.UseHdrImage = false;
            viewModel.DataConvertSettings.UsdDataFormat = 1;
            viewModel.RprViewerSettings.IsRprViewerCmdShow = true;

            // UpdateSettings writes the view model's values through to PluginSettingsKeeper, where
            // they are read back by key; an unknown key returns the supplied default.
            viewModel.UpdateSettings();

            Assert.False(PluginSettingsKeeper.GetValue<bool>("UseHdrImage"));
            Assert.Equal(1, PluginSettingsKeeper.GetValue<int>("UsdDataFormat"));
            Assert.True(PluginSettingsKeeper.GetValue<bool>("IsRprViewerCmdShow"));
            Assert.Equal(-1, PluginSettingsKeeper.GetValue("NoSuchSetting", -1));

            // A new viewer path goes into the registry too, since the registry wins on reading.
            var recordingViewer = viewModel.RprViewerSettings.RprViewerPath;
            viewModel.RprViewerSettings.RprViewerPath = "/opt/viewer/RPRViewer.exe";
            viewModel.UpdateSettings();
            Assert.Equal("/opt/viewer/RPRViewer.exe", Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\RPR\USDViewer", "UsdViewerExec", null));
            Assert.Equal("/opt/viewer/RPRViewer.exe", PluginSettingsKeeper.GetValue<string>("UsdViewerPath"));
            viewModel.RprViewerSettings.RprViewerPath = recordingViewer;
            viewModel.UpdateSettings();
        }
    }
}

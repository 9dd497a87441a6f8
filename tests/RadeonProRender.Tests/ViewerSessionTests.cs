/*
 * Checks that the USD viewer, started from an opened assembly, gets scene, light and camera layers
 * written into a fresh folder named by an environment variable. It then checks that a shape edit
 * and a finished rotate command rewrite those layers while the viewer runs. Once the viewer's
 * lifetime, set by a second variable, has passed, further edits must leave the camera layer
 * unchanged.
 */
using System;
using System.Linq;
using System.IO;
using System.Threading;
using Inventor;
using RadeonProRender.Models.Settings;
using Xunit;

namespace RadeonProRender.Tests
{
    public class ViewerSessionTests
    {
        /// <summary>
        /// Polls up to 150 times about 100 ms apart, roughly 15 seconds, and returns the text once
        /// the predicate accepts it; the sleep sits in the loop increment, so it runs only after a
        /// failed check.
        /// </summary>
        private static string WaitFor(string file, Func<string, bool> isThere)
        {
            for (var i = 0; i < 150; i++, Thread.Sleep(100))
                if (File.Exists(file) && File.ReadAllText(file) is var text && isThere(text))
                    return text;
            throw new TimeoutException($"{file} did not come as expected");
        }

        [Fact]
        public void ViewerGetsTheSceneAndItsUpdatesUntilItExits()
        {
            // A new folder on each run keeps layers from earlier runs out of the waits below.
            var viewerFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            System.Environment.SetEnvironmentVariable("RPR_VIEWER_DIR", viewerFolder);
            System.Environment.SetEnvironmentVariable("RPR_VIEWER_SECONDS", "8");
            var root = Documents.Open("Samples/Robot.iam");
            var application = (Inventor.Application)root.ActiveLightingStyle.Application;
            AddIn.Activate(application);
            // Kept so the finally block restores the setting even if the button throws.
            var recordingViewer = RprViewerSettings.Instance.RprViewerPath;
            RprViewerSettings.Instance.RprViewerPath = Path.Combine(Documents.Folder, "RPRViewer.exe");
            try
            {
                AddIn.Button(application, "View USD").Execute();
            }
            finally
            {
                RprViewerSettings.Instance.RprViewerPath = recordingViewer;
            }

            var rootLayer = Path.Combine(viewerFolder, "Robot", "Robot.usda");
            var cameraLayer = Path.Combine(viewerFolder, "Cameras", "InventorViewportCamera.usda");
            WaitFor(rootLayer, text => text.Contains("def Mesh \"mesh_0\""));
            WaitFor(Path.Combine(viewerFolder, "InventorViewportLights.usda"), text => text.Contains("def DistantLight"));
            var camera = WaitFor(cameraLayer, text => text.Contains("def Camera \"InventorViewportCamera\""));
            // The view's aspect ratio of 4:3 sets the vertical aperture.
            Assert.Contains("float verticalAperture = 15.7162495", camera);

            var occurrence = root.ComponentDefinition.Occurrences.First(o => o.Name == "Base:1");
            var matrix = occurrence.Transformation;
            // Cell (1, 4) holds the X translation, which the layer shows as a row ending in (3, 0,
            // 0, 1).
            matrix.set_Cell(1, 4, 3);
            application.ApplicationEvents.RaiseOnDocumentChange(root, EventTimingEnum.kAfter, CommandTypesEnum.kShapeEditCmdType);
            WaitFor(rootLayer, text => text.Contains("(3, 0, 0, 1) )"));

            application.ActiveView.Camera.Eye = new Point(0, 20, 0);
            application.CommandManager.UserInputEvents.RaiseOnTerminateCommand("AppRotateCmd");
            // Requiring text that differs from the first camera write proves a new write happened.
            camera = WaitFor(cameraLayer, text => text != camera && text.Contains("(0, 20, 0, 1)"));

            // Nine seconds outlasts the eight-second viewer lifetime, so the events that follow
            // must not rewrite the camera layer.
            Thread.Sleep(9000);
            application.ActiveView.Camera.Eye = new Point(0, 30, 0);
            application.CommandManager.UserInputEvents.RaiseOnTerminateCommand("AppRotateCmd");
            application.ApplicationEvents.RaiseOnDocumentChange(root, EventTimingEnum.kAfter, CommandTypesEnum.kShapeEditCmdType);
            Thread.Sleep(500);
            Assert.Equal(camera, File.ReadAllText(cameraLayer));
        }
    }
}

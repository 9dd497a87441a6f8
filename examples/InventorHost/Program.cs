// Example host: does Inventor's part in loading the add-in, on the Inventor stand-in. It reads
// the add-in's .addin manifest from $APPDATA/Autodesk/ApplicationPlugins/RadeonProRender, creates
// the class its ClassId names, calls Activate, then runs one command a line from standard input.
// A user who is not there answers every dialog with its default button.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Inventor;
using Forms = System.Windows.Forms;

namespace InventorHost
{
    internal static class Program
    {
        /// <summary>
        /// Printed only when no manifest is found.
        /// </summary>
        private const string Usage = "usage: InventorHost [--version N] [--classic] [--project FILE]";

        [STAThread]
        private static int Main(string[] args)
        {
            // The major version defaults to 27. SceneConversion turns on the MaterialX parser from
            // Constants.INVENTOR_2023_MAJOR_VERSION up, so --version can move a run to either
            // side.
            var application = new Application(Option(args, "--version", 27));
            if (args.Contains("--classic")) application.UserInterfaceManager.InterfaceStyle = InterfaceStyleEnum.kTraditionalInterface;
            // A relative project path resolves against the working directory; with no --project it
            // is Default.ipj there.
            application.FileLocations.FileLocationsFile = Path.GetFullPath(Option(args, "--project", "Default.ipj"));

            // A missing APPDATA gives "", which leaves a path relative to the working directory.
            // Directory.GetFiles throws if the folder does not exist.
            var pluginFolder = Path.Combine(System.Environment.GetEnvironmentVariable("APPDATA") ?? "", "Autodesk", "ApplicationPlugins", "RadeonProRender");
            var manifestFile = Directory.GetFiles(pluginFolder, "*.addin").FirstOrDefault();
            if (manifestFile == null)
            {
                Console.Error.WriteLine($"No .addin manifest in {pluginFolder}\n{Usage}");
                // Exit code 2 marks a missing manifest; quit and end of input both give 0.
                return 2;
            }
            // The add-in's dependencies resolve from its own folder, whatever version they ask for.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                // Only the simple name is used, so any requested version maps to the DLL in the
                // plugin folder. Returning null leaves the load to fail as usual.
                var file = Path.Combine(pluginFolder, new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(file) ? Assembly.LoadFrom(file) : null;
            };
            var manifest = XElement.Load(manifestFile);
            var classId = new Guid((string)manifest.Element("ClassId"));
            // The GUIDs are compared as values, so braces and letter case in either text do not
            // matter. First throws when no type carries the manifest's ClassId.
            var addInType = LoadableTypes(Assembly.LoadFrom(Path.Combine(pluginFolder, (string)manifest.Element("Assembly"))))
                .First(t => t.GetCustomAttribute<GuidAttribute>() is GuidAttribute guid && new Guid(guid.Value) == classId);
            // The add-in class needs a public parameterless constructor.
            var addIn = (ApplicationAddInServer)Activator.CreateInstance(addInType);

            // A Forms.Timer ticks on this thread only while a message loop runs, such as a modal
            // dialog's. A dialog therefore waits up to 500 ms before it is answered.
            using (var dialogAnswerer = new Forms.Timer { Interval = 500 })
            {
                dialogAnswerer.Tick += (sender, e) => AnswerDialogs();
                dialogAnswerer.Start();
                addIn.Activate(new ApplicationAddInSite(application), true);
                Console.WriteLine("activated");
                return RunCommands(application, addIn);
            }
        }

        private static int RunCommands(Application application, ApplicationAddInServer addIn)
        {
            string line;
            // ReadLine gives null at end of input, which leaves the loop and deactivates the
            // add-in below, as quit does.
            while ((line = Console.ReadLine()) != null)
            {
                // The line splits into at most two parts, so an argument may hold spaces: "open My
                // Part.xml" gives the argument "My Part.xml". A blank line gives "" and does
                // nothing.
                var command = line.Trim().Split(new[] { ' ' }, 2);
                var argument = command.Length > 1 ? command[1] : "";
                try
                {
                    switch (command[0])
                    {
                        case "":
                            break;
                        case "open":
                            // As File > Open does: not in express mode.
                            Console.WriteLine("opened " + application.Documents.Open(Path.GetFullPath(argument), true).FullFileName);
                            break;
                        case "ribbon":
                            PrintRibbon(application.UserInterfaceManager);
                            break;
                        case "click":
                            // First throws when no button has that display name; the catch below
                            // reports it as "click failed".
                            application.CommandManager.ControlDefinitions.OfType<ButtonDefinition>().First(b => b.DisplayName == argument).Execute();
                            Console.WriteLine("clicked " + argument);
                            break;
                        case "edit":
                            // Moves the first occurrence one unit along X, as a user's edit would.
                            var assembly = (AssemblyDocument)application.ActiveDocument;
                            var occurrence = assembly.ComponentDefinition.Occurrences.First();
                            var matrix = occurrence.Transformation;
                            // Cell (1, 4) of the 4x4 matrix, 1-based, is the X translation. The
                            // matrix is assigned back so the occurrence takes the new value.
                            matrix.set_Cell(1, 4, matrix.get_Cell(1, 4) + 1);
                            occurrence.Transformation = matrix;
                            // The event is raised after the change with the shape-edit reason, as
                            // a user's edit would raise it.
                            application.ApplicationEvents.RaiseOnDocumentChange(assembly, EventTimingEnum.kAfter, CommandTypesEnum.kShapeEditCmdType);
                            Console.WriteLine($"moved {occurrence.Name} to x = {matrix.get_Cell(1, 4)}");
                            break;
                        case "orbit":
                            // Turns the camera 30 degrees about the up axis through the target, then ends the view command.
                            var camera = application.ActiveView.Camera;
                            // Math.PI / 6 is 30 degrees.
                            Orbit(camera, Math.PI / 6);
                            application.CommandManager.UserInputEvents.RaiseOnTerminateCommand("AppRotateCmd");
                            Console.WriteLine($"camera eye at ({camera.Eye.X:0.###}, {camera.Eye.Y:0.###}, {camera.Eye.Z:0.###})");
                            break;
                        case "quit":
                            addIn.Deactivate();
                            Console.WriteLine("deactivated");
                            return 0;
                        default:
                            Console.WriteLine("unknown command: " + command[0]);
                            break;
                    }
                }
                catch (Exception e)
                {
                    // Any failure is printed and the loop goes on with the next line.
                    Console.WriteLine($"{command[0]} failed: {e.Message}");
                }
            }
            addIn.Deactivate();
            return 0;
        }

        private static void PrintRibbon(UserInterfaceManager userInterface)
        {
            foreach (var ribbon in userInterface.Ribbons)
                foreach (var tab in ribbon.Value.RibbonTabs)
                    foreach (var panel in tab.Value.RibbonPanels)
                        Console.WriteLine($"{ribbon.Key}/{tab.Key}/{panel.DisplayName}: {string.Join(", ", panel.CommandControls.Select(c => c.DisplayName))}");
            foreach (var bar in userInterface.CommandBars)
                Console.WriteLine($"command bar {bar.DisplayName}: {string.Join(", ", bar.Controls.Select(c => c.DisplayName))}");
        }

        /// <summary>Presses the default button of each open modal window (message box, folder dialog).</summary>
        private static void AnswerDialogs()
        {
            // ToList takes a snapshot, since clicking may close a form and change OpenForms during
            // the loop. Modal forms with no AcceptButton stay open.
            foreach (var form in Forms.Application.OpenForms.Cast<Forms.Form>().Where(f => f.Modal && f.AcceptButton != null).ToList())
            {
                Console.WriteLine($"dialog '{form.Text}': {form.AcceptButton.GetType().Name} pressed");
                form.AcceptButton.PerformClick();
            }
        }

        /// <summary>Rotates the eye about the up axis through the target (Rodrigues' formula).</summary>
        private static void Orbit(Camera camera, double angle)
        {
            var up = camera.UpVector;
            // Offset is eye minus target; the rotation below turns it and adds the target back.
            var offset = new Vector(camera.Eye.X - camera.Target.X, camera.Eye.Y - camera.Target.Y, camera.Eye.Z - camera.Target.Z);
            var cross = up.AsVector().CrossProduct(offset);
            // This gives v·cos + (k×v)·sin + k(k·v)(1−cos) and assumes a unit up vector. With up
            // (0,0,1), offset (1,0,0) and 30 degrees, the cross product is (0,1,0) and along is 0.
            // The new offset is (0.866, 0.5, 0).
            var along = (up.X * offset.X + up.Y * offset.Y + up.Z * offset.Z) * (1 - Math.Cos(angle));
            camera.Eye = new Point(
                camera.Target.X + offset.X * Math.Cos(angle) + cross.X * Math.Sin(angle) + up.X * along,
                camera.Target.Y + offset.Y * Math.Cos(angle) + cross.Y * Math.Sin(angle) + up.Y * along,
                camera.Target.Z + offset.Z * Math.Cos(angle) + cross.Z * Math.Sin(angle) + up.Z * along);
        }

        /// <summary>The types that load here; WPF's do not under Mono.</summary>
        private static Type[] LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // Types that failed to load come back as null in e.Types and are dropped.
                return e.Types.Where(t => t != null).ToArray();
            }
        }

        private static T Option<T>(string[] args, string name, T fallback)
        {
            var index = Array.IndexOf(args, name);
            // With args "--version 26", index is 0 and 1 < 2, so ChangeType gives 26. A flag given
            // last falls back, and text that does not parse throws.
            return index >= 0 && index + 1 < args.Length ? (T)Convert.ChangeType(args[index + 1], typeof(T)) : fallback;
        }
    }
}

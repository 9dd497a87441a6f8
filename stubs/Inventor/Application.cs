// Stand-in for the Autodesk Inventor application (the host CAD system is not available here):
// the add-in's entry points, the application object with its documents, commands, ribbons and
// events, doing for the add-in what Inventor does and no more.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Inventor
{
    public interface ApplicationAddInServer
    {
        void Activate(ApplicationAddInSite addInSiteObject, bool firstTime);
        void Deactivate();
        void ExecuteCommand(int commandID);
        object Automation { get; }
    }

    public class ApplicationAddInSite
    {
        public ApplicationAddInSite(Application application) { Application = application; }
        public Application Application { get; }
    }

    public class Application
    {
        public Application(int majorVersion)
        {
            SoftwareVersion = new SoftwareVersion(majorVersion);
            Documents = new Documents(this);
        }

        public SoftwareVersion SoftwareVersion { get; }
        public Documents Documents { get; }
        public _Document ActiveDocument => Documents.Active;
        public View ActiveView => Documents.Active?.View;
        public FileManager FileManager { get; } = new FileManager();
        public FileLocations FileLocations { get; } = new FileLocations();
        public ThemeManager ThemeManager { get; } = new ThemeManager();
        public CommandManager CommandManager { get; } = new CommandManager();
        public UserInterfaceManager UserInterfaceManager { get; } = new UserInterfaceManager();
        public TransientObjects TransientObjects { get; } = new TransientObjects();
        public TransientGeometry TransientGeometry { get; } = new TransientGeometry();
        public ApplicationEvents ApplicationEvents { get; } = new ApplicationEvents();
    }

    public delegate void ApplicationEventsSink_OnDocumentChangeEventHandler(_Document DocumentObject, EventTimingEnum BeforeOrAfter,
        CommandTypesEnum ReasonsForChange, NameValueMap Context, out HandlingCodeEnum HandlingCode);

    public class ApplicationEvents
    {
        public event ApplicationEventsSink_OnDocumentChangeEventHandler OnDocumentChange;

        /// <summary>Called by the host when a document changed, as Inventor reports it.</summary>
        public void RaiseOnDocumentChange(_Document document, EventTimingEnum beforeOrAfter, CommandTypesEnum reasonsForChange) =>
            OnDocumentChange?.Invoke(document, beforeOrAfter, reasonsForChange, new NameValueMap(), out _);
    }

    public delegate void UserInputEventsSink_OnTerminateCommandEventHandler(string CommandName, NameValueMap Context);

    public class UserInputEvents
    {
        public event UserInputEventsSink_OnTerminateCommandEventHandler OnTerminateCommand;

        /// <summary>Called by the host when a command, such as a view command, ends.</summary>
        public void RaiseOnTerminateCommand(string commandName) => OnTerminateCommand?.Invoke(commandName, new NameValueMap());
    }

    public class SoftwareVersion
    {
        internal SoftwareVersion(int major) { Major = major; }
        public int Major { get; }
        /// <summary>The release year, as Inventor shows it (major version 27 is 2023).</summary>
        public string DisplayVersion => (Major + 1996).ToString();
    }

    public class Documents
    {
        private readonly Application _application;
        private readonly List<Document> _open = new List<Document>();

        internal Documents(Application application) { _application = application; }

        internal Document Active { get; private set; }

        public Document Open(string fullDocumentName, bool openVisible = true)
        {
            var document = Load(fullDocumentName);
            if (openVisible) Active = document;
            return document;
        }

        public Document OpenWithOptions(string fullDocumentName, NameValueMap options, bool openVisible = true)
        {
            var document = Open(fullDocumentName, openVisible);
            // Only ExpressModeBehavior is read here, and an assembly opened without it is marked
            // not express. Inventor applies further options.
            if (document is AssemblyDocument assembly)
                assembly.IsOpenExpress = options.Value("ExpressModeBehavior") as string == "OpenExpress";
            return document;
        }

        public Document Add(DocumentTypeEnum documentType, string templateFileName = "", bool createVisible = true)
        {
            // Inventor creates parts, drawings and other types here and uses the template. This
            // stub throws for anything but an assembly and ignores templateFileName.
            if (documentType != DocumentTypeEnum.kAssemblyDocumentObject)
                throw new ArgumentException("The stand-in creates assemblies only");
            var document = new AssemblyDocument(_application, "", null);
            _open.Add(document);
            if (createVisible) Active = document;
            return document;
        }

        /// <summary>A document already open is handed out again, as Inventor does.</summary>
        internal Document Load(string fullFileName)
        {
            fullFileName = Path.GetFullPath(fullFileName);
            var document = _open.FirstOrDefault(d => d.FullFileName == fullFileName);
            if (document != null) return document;

            // Files are read as XML whose root element picks the document type. Inventor reads its
            // own file formats.
            var xml = XElement.Load(fullFileName);
            document = xml.Name == "assembly"
                ? new AssemblyDocument(_application, fullFileName, xml)
                : xml.Name == "part" ? new PartDocument(_application, fullFileName, xml)
                : new Document(_application, DocumentTypeEnum.kDrawingDocumentObject, fullFileName, xml);
            _open.Add(document);
            return document;
        }

        internal void Remove(Document document)
        {
            _open.Remove(document);
            if (Active == document) Active = null;
        }
    }

    public class FileManager
    {
        public CachedGraphicsOptionsEnum GetExpressGraphicsStatus(string fullFileName) =>
            (bool?)XElement.Load(fullFileName).Attribute("cachedGraphics") ?? true
                ? CachedGraphicsOptionsEnum.kCachedGraphicsFoundForExpress
                : CachedGraphicsOptionsEnum.kCachedGraphicsNotFoundForExpress;
    }

    /// <summary>The project file; Inventor's image-lighting environments sit beside it in Environments/.</summary>
    public class FileLocations
    {
        public string FileLocationsFile { get; set; } = "";
    }

    public class ThemeManager
    {
        /// <summary>
        /// The light theme always, here; Inventor reports the theme the user chose, which may be
        /// dark.
        /// </summary>
        public Theme ActiveTheme { get; } = new Theme("LightTheme");
    }

    public class Theme
    {
        internal Theme(string name) { Name = name; }
        public string Name { get; }
    }

    public class TransientObjects
    {
        public NameValueMap CreateNameValueMap() => new NameValueMap();
    }

    public class NameValueMap
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        public void Add(string name, object value) => _values[name] = value;
        public object Value(string name) => _values.TryGetValue(name, out var value) ? value : null;
    }

    public class ObjectsEnumerator { }

    public class UserInterfaceEvents { }

    public delegate void ButtonDefinitionSink_OnExecuteEventHandler(NameValueMap Context);
    public delegate void ComboBoxDefinitionSink_OnSelectEventHandler(NameValueMap Context);
    public delegate void UserInterfaceEventsSink_OnResetCommandBarsEventHandler(ObjectsEnumerator CommandBars, NameValueMap Context);
    public delegate void UserInterfaceEventsSink_OnResetEnvironmentsEventHandler(ObjectsEnumerator Environments, NameValueMap Context);
    public delegate void UserInterfaceEventsSink_OnResetRibbonInterfaceEventHandler(NameValueMap Context);

    public class CommandManager
    {
        public CommandCategories CommandCategories { get; } = new CommandCategories();
        public ControlDefinitions ControlDefinitions { get; } = new ControlDefinitions();
        public UserInputEvents UserInputEvents { get; } = new UserInputEvents();
    }

    public class CommandCategories
    {
        public CommandCategory Add(string displayName, string internalName, string clientId = "") => new CommandCategory();
    }

    public class CommandCategory
    {
        private readonly List<ControlDefinition> _controls = new List<ControlDefinition>();
        public void Add(ControlDefinition definition) => _controls.Add(definition);
    }

    public class ControlDefinitions : IEnumerable<ControlDefinition>
    {
        private readonly List<ControlDefinition> _definitions = new List<ControlDefinition>();

        /// <summary>An internal name can be given once only.</summary>
        public ButtonDefinition AddButtonDefinition(string displayName, string internalName, CommandTypesEnum classification,
            object clientId, string descriptionText, string toolTipText, object standardIcon, object largeIcon,
            ButtonDisplayEnum buttonDisplay = ButtonDisplayEnum.kDisplayTextInLearningMode)
        {
            if (_definitions.Any(d => d.InternalName == internalName))
                throw new ArgumentException($"A control definition named '{internalName}' exists already");
            // Only the names are kept, and the classification, client id, texts and icons are
            // ignored. Inventor keeps them on the definition.
            var definition = new ButtonDefinition(displayName, internalName);
            _definitions.Add(definition);
            return definition;
        }

        public IEnumerator<ControlDefinition> GetEnumerator() => _definitions.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ControlDefinition
    {
        internal ControlDefinition(string displayName, string internalName) { DisplayName = displayName; InternalName = internalName; }
        public string DisplayName { get; }
        public string InternalName { get; }
    }

    public class ButtonDefinition : ControlDefinition
    {
        internal ButtonDefinition(string displayName, string internalName) : base(displayName, internalName) { }

        public event ButtonDefinitionSink_OnExecuteEventHandler OnExecute;
        public void Execute() => OnExecute?.Invoke(new NameValueMap());
    }

    public class UserInterfaceManager
    {
        public InterfaceStyleEnum InterfaceStyle { get; set; } = InterfaceStyleEnum.kRibbonInterface;
        public CommandBars CommandBars { get; } = new CommandBars();
        public Named<Environment> Environments { get; } = new Named<Environment>(n => new Environment(), "FWxMainFrameEnvironment");
        public Named<Ribbon> Ribbons { get; } = new Named<Ribbon>(n => new Ribbon(), "ZeroDoc", "Part", "Assembly", "Drawing", "Presentation");
    }

    /// <summary>A collection addressed by name; an unknown name fails, as in Inventor.</summary>
    public class Named<T> : IEnumerable<KeyValuePair<string, T>>
    {
        private readonly Dictionary<string, T> _items;
        internal Named(Func<string, T> create, params string[] names) { _items = names.ToDictionary(n => n, create); }
        public T this[string name] => _items.TryGetValue(name, out var item) ? item : throw new ArgumentException($"No item named '{name}'");
        public IEnumerator<KeyValuePair<string, T>> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Ribbon
    {
        /// <summary>
        /// Each ribbon here has the single tab id_TabTools, so any other tab name throws.
        /// Inventor's ribbons have many tabs.
        /// </summary>
        public Named<RibbonTab> RibbonTabs { get; } = new Named<RibbonTab>(n => new RibbonTab(), "id_TabTools");
    }

    public class RibbonTab
    {
        public RibbonPanels RibbonPanels { get; } = new RibbonPanels();
    }

    public class RibbonPanels : IEnumerable<RibbonPanel>
    {
        private readonly List<RibbonPanel> _panels = new List<RibbonPanel>();

        public RibbonPanel Add(string displayName, string internalName, string clientId, string targetPanelInternalName = "", bool insertBeforeTargetPanel = false)
        {
            // The internal name, client id and target panel are ignored, and the panel always goes
            // last. Inventor places it next to the target panel when one is given.
            var panel = new RibbonPanel(displayName, p => _panels.Remove(p));
            _panels.Add(panel);
            return panel;
        }

        public IEnumerator<RibbonPanel> GetEnumerator() => _panels.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class RibbonPanel
    {
        private readonly Action<RibbonPanel> _delete;
        internal RibbonPanel(string displayName, Action<RibbonPanel> delete)
        {
            DisplayName = displayName;
            _delete = delete;
        }

        public string DisplayName { get; }
        public CommandControls CommandControls { get; } = new CommandControls();
        public void Delete() => _delete(this);
    }

    public class CommandControls : IEnumerable<ControlDefinition>
    {
        private readonly List<ControlDefinition> _controls = new List<ControlDefinition>();

        /// <summary>
        /// The icon size and text flags are ignored here, while Inventor uses them to draw the
        /// button.
        /// </summary>
        public void AddButton(ButtonDefinition buttonDefinition, bool useLargeIcon = false, bool showText = true) => _controls.Add(buttonDefinition);

        public IEnumerator<ControlDefinition> GetEnumerator() => _controls.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class CommandBars : IEnumerable<CommandBar>
    {
        private readonly List<CommandBar> _bars = new List<CommandBar>();

        public CommandBar Add(string displayName, string internalName, CommandBarTypeEnum barType = CommandBarTypeEnum.kRegularCommandBar, object clientId = null)
        {
            var bar = new CommandBar(displayName);
            _bars.Add(bar);
            return bar;
        }

        public IEnumerator<CommandBar> GetEnumerator() => _bars.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class CommandBar
    {
        internal CommandBar(string displayName) { DisplayName = displayName; }
        public string DisplayName { get; }
        public CommandBarControls Controls { get; } = new CommandBarControls();
    }

    public class CommandBarControls : IEnumerable<ControlDefinition>
    {
        private readonly List<ControlDefinition> _controls = new List<ControlDefinition>();

        public void AddButton(ButtonDefinition buttonDefinition, int before = 0) => _controls.Insert(Math.Min(before, _controls.Count), buttonDefinition);

        public IEnumerator<ControlDefinition> GetEnumerator() => _controls.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Environment
    {
        public PanelBarObject PanelBar { get; } = new PanelBarObject();
    }

    public class PanelBarObject
    {
        public List<CommandBar> CommandBarList { get; } = new List<CommandBar>();
    }
}

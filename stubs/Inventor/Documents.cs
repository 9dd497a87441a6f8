// Stand-in for Autodesk Inventor's documents (the host CAD system is not available here). A
// document is read from a plain XML file (README: "Documents of the Inventor stand-in"): an
// assembly (.iam) lists occurrences, render styles, the lighting style and the camera; a part
// (.ipt) lists render styles, bodies with faces and OGS render items. The OGS scene node tree is
// built from the occurrences each time it is asked for, so it follows edits.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace Inventor
{
    public interface _Document
    {
        DocumentTypeEnum DocumentType { get; }
        string FullFileName { get; }
        string InternalName { get; }
    }

    public class Document : _Document
    {
        private readonly Application _application;

        internal Document(Application application, DocumentTypeEnum type, string fullFileName, XElement xml)
        {
            _application = application;
            DocumentType = type;
            FullFileName = fullFileName;
            Xml = xml ?? new XElement("document");
            RenderStyles = Xml.Elements("renderStyle").Select(e => new RenderStyle(e)).ToList();
            var camera = Xml.Element("camera");
            View = new View(new Camera
            {
                Eye = Xml.Point("camera", "eye", "0 0 10"),
                Target = Xml.Point("camera", "target", "0 0 0"),
                UpVector = Xml.UnitVector("camera", "up", "0 1 0"),
                Perspective = (bool?)camera?.Attribute("perspective") ?? true,
                PerspectiveAngle = (double?)camera?.Attribute("angle") ?? 45,
                ExtentsWidth = Xml.Numbers("camera", "extents", "10 10")[0],
                ExtentsHeight = Xml.Numbers("camera", "extents", "10 10")[1],
            }, (int?)camera?.Attribute("width") ?? 800, (int?)camera?.Attribute("height") ?? 600);
        }

        internal XElement Xml { get; }
        internal View View { get; }
        public DocumentTypeEnum DocumentType { get; }
        public string FullFileName { get; }
        /// <summary>
        /// A fresh name is made each time the file is loaded, so the same document gets a different
        /// InternalName in each session. In Inventor the internal name is kept with the document
        /// and does not change.
        /// </summary>
        public string InternalName { get; } = "{" + Guid.NewGuid().ToString().ToUpperInvariant() + "}";
        public List<RenderStyle> RenderStyles { get; }

        /// <summary>Saving writes nothing: the stand-in keeps no cached graphics of its own.</summary>
        public void Save() { }

        /// <summary>
        /// skipSave is ignored here, and closing only drops the document from the application's
        /// list. In Inventor the argument decides whether changes are saved when the document
        /// closes.
        /// </summary>
        public void Close(bool skipSave = false) => _application.Documents.Remove(this);

        internal Document Load(string relativeFileName) =>
            _application.Documents.Load(Path.Combine(Path.GetDirectoryName(FullFileName) ?? "", relativeFileName));
    }

    public class AssemblyDocument : Document
    {
        internal AssemblyDocument(Application application, string fullFileName, XElement xml)
            : base(application, DocumentTypeEnum.kAssemblyDocumentObject, fullFileName, xml)
        {
            ComponentDefinition = new AssemblyComponentDefinition(this);
            foreach (var occurrence in Xml.Elements("occurrence"))
            {
                var definition = Load((string)occurrence.Attribute("file"));
                ComponentDefinition.Occurrences.Add((string)occurrence.Attribute("name"), definition,
                    new Matrix(occurrence.Numbers(null, "matrix", "1 0 0 0 0 1 0 0 0 0 1 0 0 0 0 1")));
            }
            ActiveLightingStyle = new LightingStyle(application, Xml.Element("lightingStyle") ?? new XElement("lightingStyle"));
        }

        public AssemblyComponentDefinition ComponentDefinition { get; }
        public LightingStyle ActiveLightingStyle { get; }
        public bool IsOpenExpress { get; internal set; }
        internal bool HasCachedGraphics => (bool?)Xml.Attribute("cachedGraphics") ?? true;

        public CachedGraphicsOptionsEnum CachedGraphicsStatus => HasCachedGraphics
            ? CachedGraphicsOptionsEnum.kCachedGraphicsFoundForExpress
            : CachedGraphicsOptionsEnum.kCachedGraphicsNotFoundForExpress;

        public OGSSceneNode TopOGSSceneNode => new OGSSceneNode(Path.GetFileNameWithoutExtension(FullFileName), this, OccurrenceNodes());

        internal OGSSceneNodesEnumerator OccurrenceNodes() => new OGSSceneNodesEnumerator(ComponentDefinition.Occurrences.Select(o =>
            o.Definition.Document is AssemblyDocument assembly
                ? new OGSSceneNode(o.Name, assembly, assembly.OccurrenceNodes())
                : new OGSSceneNode(o.Name, o.Definition.Document, new OGSSceneNodesEnumerator(new[]
                {
                    new OGSSceneNode(o.Name, o.Definition.Document, null, ((PartDocument)o.Definition.Document).RenderItems)
                }))));
    }

    public class PartDocument : Document
    {
        internal PartDocument(Application application, string fullFileName, XElement xml)
            : base(application, DocumentTypeEnum.kPartDocumentObject, fullFileName, xml)
        {
            ComponentDefinition = new PartComponentDefinition(this, Xml.Elements("body").Select(body => new SurfaceBody(
                (string)body.Attribute("name"),
                body.Elements("face").Select(face => new Face(RenderStyles.FirstOrDefault(s => s.Name == (string)face.Attribute("renderStyle")))).ToList())).ToList());
            RenderItems = Xml.Elements("renderItem").Select(e => new OGSRenderItem(e)).ToList();
        }

        public PartComponentDefinition ComponentDefinition { get; }
        internal List<OGSRenderItem> RenderItems { get; }
    }

    public class ComponentDefinition
    {
        internal ComponentDefinition(Document document) { Document = document; }
        public Document Document { get; }
    }

    public class AssemblyComponentDefinition : ComponentDefinition
    {
        internal AssemblyComponentDefinition(AssemblyDocument document) : base(document) { Occurrences = new ComponentOccurrences(); }
        public ComponentOccurrences Occurrences { get; }
    }

    public class PartComponentDefinition : ComponentDefinition
    {
        internal PartComponentDefinition(PartDocument document, List<SurfaceBody> bodies) : base(document) { SurfaceBodies = bodies; }
        public List<SurfaceBody> SurfaceBodies { get; }
    }

    public class ComponentOccurrences : IEnumerable<ComponentOccurrence>
    {
        private readonly List<ComponentOccurrence> _occurrences = new List<ComponentOccurrence>();

        /// <summary>Names the new occurrence after its document, numbered as Inventor does ("Bolt:1").</summary>
        public ComponentOccurrence AddByComponentDefinition(ComponentDefinition definition, Matrix position) =>
            Add($"{Path.GetFileNameWithoutExtension(definition.Document.FullFileName)}:{_occurrences.Count + 1}", definition.Document, position);

        internal ComponentOccurrence Add(string name, Document document, Matrix position)
        {
            var definition = document is AssemblyDocument assembly ? assembly.ComponentDefinition : (ComponentDefinition)((PartDocument)document).ComponentDefinition;
            var occurrence = new ComponentOccurrence(name, definition, position);
            _occurrences.Add(occurrence);
            return occurrence;
        }

        public IEnumerator<ComponentOccurrence> GetEnumerator() => _occurrences.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ComponentOccurrence
    {
        internal ComponentOccurrence(string name, ComponentDefinition definition, Matrix transformation)
        {
            Name = name;
            Definition = definition;
            Transformation = transformation;
        }

        public string Name { get; }
        public ComponentDefinition Definition { get; }
        public Matrix Transformation { get; set; }
        public DocumentTypeEnum DefinitionDocumentType => Definition.Document.DocumentType;
        public List<SurfaceBody> SurfaceBodies => (Definition as PartComponentDefinition)?.SurfaceBodies ?? new List<SurfaceBody>();
    }

    public class SurfaceBody
    {
        internal SurfaceBody(string name, List<Face> faces) { Name = name; Faces = faces; }
        public string Name { get; }
        public List<Face> Faces { get; }
    }

    public class Face
    {
        private readonly RenderStyle _renderStyle;
        internal Face(RenderStyle renderStyle) { _renderStyle = renderStyle; }

        /// <summary>A face whose style the part does not hold fails, as a COM call does.</summary>
        public RenderStyle GetRenderStyle(out StyleSourceTypeEnum styleSourceType)
        {
            // The source is always reported as the part's own style. In Inventor the call reports
            // where the face's style actually comes from, for example an override.
            styleSourceType = StyleSourceTypeEnum.kPartRenderStyle;
            return _renderStyle ?? throw new COMException("The face has no render style", unchecked((int)0x80004005));
        }
    }

    public class RenderStyle
    {
        private readonly Color _diffuse;
        private readonly Color _specular;

        internal RenderStyle(XElement xml)
        {
            Name = (string)xml.Attribute("name");
            InternalName = (string)xml.Attribute("internalName") ?? Name;
            _diffuse = xml.Color("diffuse");
            _specular = xml.Color("specular");
            Reflectivity = (double?)xml.Attribute("reflectivity") ?? 0;
            Opacity = (double?)xml.Attribute("opacity") ?? 1;
            Refraction = (double?)xml.Attribute("refraction") ?? 1;
            TextureFilename = (string)xml.Attribute("texture") ?? "";
            Category = (string)xml.Attribute("category") ?? "";
            RealisticAppearanceName = (string)xml.Attribute("appearance") ?? "";
            RealisticAppearanceInternalName = (string)xml.Attribute("appearanceInternalName") ?? "";
        }

        public string Name { get; }
        public string InternalName { get; }
        public double Reflectivity { get; }
        public double Opacity { get; }
        public double Refraction { get; }
        public string TextureFilename { get; }
        public string Category { get; }
        public string RealisticAppearanceName { get; }
        public string RealisticAppearanceInternalName { get; }

        public void GetDiffuseColor(out byte red, out byte green, out byte blue)
        {
            red = _diffuse.Red; green = _diffuse.Green; blue = _diffuse.Blue;
        }

        public void GetSpecularColor(out byte red, out byte green, out byte blue)
        {
            red = _specular.Red; green = _specular.Green; blue = _specular.Blue;
        }
    }

    public class OGSSceneNode
    {
        internal OGSSceneNode(string name, Document document, OGSSceneNodesEnumerator subSceneNodes, List<OGSRenderItem> renderItems = null)
        {
            Name = name;
            Document = document;
            SubSceneNodes = subSceneNodes;
            RenderItems = renderItems ?? new List<OGSRenderItem>();
        }

        public string Name { get; }
        public Document Document { get; }
        public OGSSceneNodesEnumerator SubSceneNodes { get; }
        public List<OGSRenderItem> RenderItems { get; }
    }

    public class OGSSceneNodesEnumerator : IEnumerable<OGSSceneNode>
    {
        private readonly List<OGSSceneNode> _nodes;
        internal OGSSceneNodesEnumerator(IEnumerable<OGSSceneNode> nodes) { _nodes = nodes.ToList(); }
        public IEnumerator<OGSSceneNode> GetEnumerator() => _nodes.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>One tessellated piece of a part with its appearance, as the OGS graphics hold it.</summary>
    public class OGSRenderItem
    {
        private readonly XElement _xml;

        internal OGSRenderItem(XElement xml)
        {
            _xml = xml;
            TextureTransformation = new Matrix(xml.Numbers(null, "textureTransform", "1 0 0 0 0 1 0 0 0 0 1 0 0 0 0 1"));
            DiffuseColor = xml.Color("diffuse");
            SpecularColor = xml.Color("specular");
            Opacity = (double?)xml.Attribute("opacity") ?? 1;
            TextureFilename = (string)xml.Attribute("texture") ?? "";
        }

        public Matrix TextureTransformation { get; }
        public Color DiffuseColor { get; }
        public Color SpecularColor { get; }
        public double Opacity { get; }
        public string TextureFilename { get; }

        public void GetVerticesData(out int vertexCount, out double[] vertices, out double[] normals, out int[] indices, out double[] textureCoordinates)
        {
            vertices = _xml.Numbers(null, "vertices", "");
            normals = _xml.Numbers(null, "normals", "");
            indices = _xml.Numbers(null, "indices", "").Select(i => (int)i).ToArray();
            textureCoordinates = _xml.Numbers(null, "uvs", "");
            vertexCount = vertices.Length / 3;
        }

        /// <summary>An item without a MaterialX description fails, as a COM call does.</summary>
        public void GetMaterialString(OGSMaterialStringTypeEnum sType, out string materialX, out string itemName)
        {
            materialX = sType == OGSMaterialStringTypeEnum.kMaterialXStringType ? (string)_xml.Element("materialX") : null;
            itemName = (string)_xml.Attribute("itemName") ?? "";
            if (materialX == null)
                throw new COMException("No material string of this type", unchecked((int)0x80004005));
        }
    }

    public class LightingStyle
    {
        internal LightingStyle(Application application, XElement xml)
        {
            Application = application;
            Lights = xml.Elements("light").Select(e => new Light(e)).ToList();
            Ambience = (double?)xml.Attribute("ambience") ?? 0;
            Brightness = (double?)xml.Attribute("brightness") ?? 1;
            Exposure = (double?)xml.Attribute("exposure") ?? 0;
            ShadowDensity = (double?)xml.Attribute("shadowDensity") ?? 0;
            ShadowSoftness = (double?)xml.Attribute("shadowSoftness") ?? 0;
            AmbientShadowIntensity = (double?)xml.Attribute("ambientShadowIntensity") ?? 0;
            ImageBasedLightingSourceInternalName = (string)xml.Attribute("source") ?? "";
            ImageBasedLightingRotation = (double?)xml.Attribute("rotation") ?? 0;
            ImageBasedLightingScale = (double?)xml.Attribute("scale") ?? 1;
            ImageBasedLightingShowImage = (bool?)xml.Attribute("showImage") ?? false;
        }

        public object Application { get; }
        public List<Light> Lights { get; }
        public double Ambience { get; }
        public double Brightness { get; }
        public double Exposure { get; }
        public double ShadowDensity { get; }
        public double ShadowSoftness { get; }
        public double AmbientShadowIntensity { get; }
        public string ImageBasedLightingSourceInternalName { get; }
        public double ImageBasedLightingRotation { get; }
        public double ImageBasedLightingScale { get; }
        public bool ImageBasedLightingShowImage { get; }
    }

    public class Light
    {
        internal Light(XElement xml)
        {
            LightType = (LightTypeEnum)Enum.Parse(typeof(LightTypeEnum), (string)xml.Attribute("type"));
            On = (bool?)xml.Attribute("on") ?? true;
            Color = xml.Color("color");
            Direction = xml.UnitVector(null, "direction", "0 0 -1");
            Intensity = (double?)xml.Attribute("intensity") ?? 1;
        }

        public LightTypeEnum LightType { get; }
        public bool On { get; }
        public Color Color { get; }
        public UnitVector Direction { get; }
        public double Intensity { get; }
    }

    internal static class XmlValues
    {
        /// <summary>Numbers separated by spaces from an attribute of the element or of its named child.</summary>
        public static double[] Numbers(this XElement xml, string child, string attribute, string fallback)
        {
            var text = (string)(child == null ? xml : xml.Element(child))?.Attribute(attribute) ?? fallback;
            return text.Split(new[] { ' ', ',', '\n', '\t' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(n => double.Parse(n, CultureInfo.InvariantCulture)).ToArray();
        }

        public static Point Point(this XElement xml, string child, string attribute, string fallback)
        {
            var n = xml.Numbers(child, attribute, fallback);
            return new Point(n[0], n[1], n[2]);
        }

        public static UnitVector UnitVector(this XElement xml, string child, string attribute, string fallback)
        {
            var n = xml.Numbers(child, attribute, fallback);
            return new UnitVector(n[0], n[1], n[2]);
        }

        public static Color Color(this XElement xml, string attribute)
        {
            var n = xml.Numbers(null, attribute, "255 255 255");
            return new Color((byte)n[0], (byte)n[1], (byte)n[2]);
        }
    }
}

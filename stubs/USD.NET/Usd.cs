// Stand-in for USD's stage and schema classes of the USD.NET binding (not served by any
// registry): a stage is a tree of prims (type, def/over, attributes, relationships, references)
// with a default prim, written out as .usda text. Only the members the converter calls are here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace pxr
{
    public class UsdStage
    {
        internal UsdStage() { Root = new UsdPrim(this, new SdfPath("/"), "", "def"); }

        internal UsdPrim Root { get; }
        internal string DefaultPrim { get; private set; }

        public SdfLayer GetRootLayer() => new SdfLayer(this);

        public void SetDefaultPrim(UsdPrim prim) => DefaultPrim = prim.GetPath().Name;

        public UsdPrim GetDefaultPrim() => DefaultPrim == null ? null : GetPrimAtPath(new SdfPath("/" + DefaultPrim));

        public UsdPrim OverridePrim(SdfPath path) => Author(path, null, "over");

        public bool RemovePrim(SdfPath path)
        {
            var prim = GetPrimAtPath(path);
            return prim != null && prim.Parent.Children.Remove(prim);
        }

        internal UsdPrim GetPrimAtPath(SdfPath path)
        {
            if (path.IsEmpty) return null;
            if (path.IsRoot) return Root;
            return GetPrimAtPath(path.Parent)?.Children.FirstOrDefault(c => c.GetPath().Equals(path));
        }

        /// <summary>
        /// Makes sure a prim stands at the path; a missing ancestor is authored with the same
        /// specifier and no type, as USD does. An empty path is reported and gives a prim that
        /// belongs to no stage.
        /// </summary>
        internal UsdPrim Author(SdfPath path, string typeName, string specifier)
        {
            if (path.IsEmpty)
            {
                DiagnosticHandler.Error("Cannot author a prim at an empty path");
                return new UsdPrim(new UsdStage(), new SdfPath("/"), typeName, specifier);
            }
            var prim = GetPrimAtPath(path);
            if (prim == null)
            {
                var parent = Author(path.Parent, null, specifier);
                prim = new UsdPrim(this, path, typeName, specifier) { Parent = parent };
                parent.Children.Add(prim);
            }
            else if (specifier == "def")
            {
                prim.Specifier = "def";
                if (typeName != null) prim.TypeName = typeName;
            }
            return prim;
        }

        internal string ToUsda()
        {
            var text = new StringBuilder("#usda 1.0\n");
            if (DefaultPrim != null) text.Append($"(\n    defaultPrim = \"{DefaultPrim}\"\n)\n");
            foreach (var prim in Root.Children) prim.Write(text, "");
            return text.ToString();
        }
    }

    public class UsdStageWeakPtr
    {
        public UsdStageWeakPtr(UsdStage stage) { Stage = stage; }
        internal UsdStage Stage { get; }
        public bool HasDefaultPrim() => Stage.DefaultPrim != null;
        public UsdPrim GetPrimAtPath(SdfPath path) => Stage.GetPrimAtPath(path);
    }

    public class SdfLayer
    {
        private readonly UsdStage _stage;
        internal SdfLayer(UsdStage stage) { _stage = stage; }

        /// <summary>Writes the layer as .usda text, whatever the extension, creating the folder.</summary>
        public bool Export(string filename)
        {
            // USD picks the file format from the extension, so a .usdc name gives binary data
            // there, and Export returns false when writing fails; this stub always writes text and
            // returns true, and a failed write throws instead.
            var folder = Path.GetDirectoryName(filename);
            if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
            File.WriteAllText(filename, _stage.ToUsda());
            return true;
        }
    }

    public class UsdPrim
    {
        private readonly SdfPath _path;
        private readonly UsdStage _stage;

        internal UsdPrim(UsdStage stage, SdfPath path, string typeName, string specifier)
        {
            _stage = stage;
            _path = path;
            TypeName = typeName;
            Specifier = specifier;
        }

        internal string TypeName { get; set; }
        internal string Specifier { get; set; }
        internal UsdPrim Parent { get; set; }
        internal List<UsdPrim> Children { get; } = new List<UsdPrim>();
        internal List<UsdAttribute> Attributes { get; } = new List<UsdAttribute>();
        internal List<string> References { get; } = new List<string>();

        public UsdStageWeakPtr GetStage() => new UsdStageWeakPtr(_stage);
        public SdfPath GetPath() => _path;
        public UsdReferences GetReferences() => new UsdReferences(this);

        /// <summary>The property of that name, created with the type when missing.</summary>
        internal UsdAttribute Property(string name, string typeName)
        {
            var attribute = Attributes.FirstOrDefault(a => a.Name == name);
            if (attribute == null) Attributes.Add(attribute = new UsdAttribute(this, name, typeName));
            return attribute;
        }

        internal object ValueOf(string name) => Attributes.FirstOrDefault(a => a.Name == name)?.Value;

        internal void Write(StringBuilder text, string indent)
        {
            var type = string.IsNullOrEmpty(TypeName) ? "" : TypeName + " ";
            text.Append($"\n{indent}{Specifier} {type}\"{_path.Name}\"");
            if (References.Any())
                text.Append($" (\n{indent}    prepend references = {(References.Count == 1 ? References[0] : "[" + string.Join(", ", References) + "]")}\n{indent})");
            text.Append($"\n{indent}{{\n");
            foreach (var attribute in Attributes) attribute.Write(text, indent + "    ");
            foreach (var child in Children) child.Write(text, indent + "    ");
            text.Append($"{indent}}}\n");
        }
    }

    public class UsdReferences
    {
        private readonly UsdPrim _prim;
        internal UsdReferences(UsdPrim prim) { _prim = prim; }

        public bool AddReference(string assetPath, SdfPath primPath)
        {
            _prim.References.Add($"@{assetPath}@<{primPath}>");
            return true;
        }
    }

    /// <summary>An attribute or, with the type "rel", a relationship, with its value or targets.</summary>
    public class UsdAttribute
    {
        private readonly UsdPrim _prim;

        internal UsdAttribute(UsdPrim prim, string name, string typeName)
        {
            _prim = prim;
            Name = name;
            TypeName = typeName;
        }

        internal string Name { get; }
        internal string TypeName { get; }
        internal object Value { get; private set; }
        internal string Interpolation { get; set; }
        internal List<string> Targets { get; } = new List<string>();

        /// <summary>
        /// Any value is stored and true comes back; USD checks the value against the attribute's
        /// type and returns false, with an error, when they do not match.
        /// </summary>
        public bool Set(VtValue value) => SetValue(value.Value);

        internal bool SetValue(object value)
        {
            Value = value;
            return true;
        }

        internal void Write(StringBuilder text, string indent)
        {
            if (TypeName == "rel")
            {
                text.Append($"{indent}rel {Name} = {(Targets.Count == 1 ? Targets[0] : "[" + string.Join(", ", Targets) + "]")}\n");
                return;
            }
            if (Targets.Any()) text.Append($"{indent}{TypeName} {Name}.connect = {Targets[0]}\n");
            if (Value == null && Targets.Any()) return;
            text.Append($"{indent}{TypeName} {Name}");
            if (Value != null) text.Append(" = " + Usda.Value(Value));
            if (Interpolation != null) text.Append($" (\n{indent}    interpolation = \"{Interpolation}\"\n{indent})");
            text.Append("\n");
        }

        internal UsdPrim Prim => _prim;
    }

    public class UsdRelationship
    {
        private readonly UsdAttribute _relationship;
        internal UsdRelationship(UsdAttribute relationship) { _relationship = relationship; }

        public bool AddTarget(SdfPath target)
        {
            _relationship.Targets.Add($"<{target}>");
            return true;
        }
    }

    public class UsdGeomXformOp
    {
        private readonly UsdAttribute _attribute;
        internal UsdGeomXformOp(UsdAttribute attribute) { _attribute = attribute; }

        /// <summary>An op that could not be added holds no attribute and sets nothing.</summary>
        public bool Set(VtValue value) => _attribute?.Set(value) ?? false;
    }

    public class UsdSchemaBase
    {
        internal UsdSchemaBase(UsdPrim prim) { Prim = prim; }
        internal UsdPrim Prim { get; }

        public UsdPrim GetPrim() => Prim;
        public SdfPath GetPath() => Prim.GetPath();

        /// <summary>The attribute of that name, created when missing; a value given is set.</summary>
        internal UsdAttribute Create(string name, string typeName, object value)
        {
            var attribute = Prim.Property(name, typeName);
            if (value != null) attribute.SetValue(value is VtValue vtValue ? vtValue.Value : value);
            return attribute;
        }

        internal static UsdPrim Define(UsdStageWeakPtr stage, SdfPath path, string typeName) => stage.Stage.Author(path, typeName, "def");
    }

    public class UsdGeomXformable : UsdSchemaBase
    {
        internal UsdGeomXformable(UsdPrim prim) : base(prim) { }

        /// <summary>A prim takes one transform op; a second one is reported and comes back empty.</summary>
        public UsdGeomXformOp AddTransformOp()
        {
            if (Prim.Attributes.Any(a => a.Name == "xformOp:transform"))
            {
                DiagnosticHandler.Error($"Cannot add xformOp 'xformOp:transform' to <{Prim.GetPath()}>: it already exists in xformOpOrder");
                return new UsdGeomXformOp(null);
            }
            Create("xformOpOrder", "uniform token[]", new[] { "xformOp:transform" });
            return new UsdGeomXformOp(Create("xformOp:transform", "matrix4d", null));
        }
    }

    public class UsdGeomScope : UsdSchemaBase
    {
        private UsdGeomScope(UsdPrim prim) : base(prim) { }
        public static UsdGeomScope Define(UsdStageWeakPtr stage, SdfPath path) => new UsdGeomScope(Define(stage, path, "Scope"));
    }

    public class UsdGeomXform : UsdGeomXformable
    {
        private UsdGeomXform(UsdPrim prim) : base(prim) { }
        public static UsdGeomXform Define(UsdStageWeakPtr stage, SdfPath path) => new UsdGeomXform(Define(stage, path, "Xform"));
    }

    public static class UsdGeomTokens
    {
        public static readonly TfToken faceVarying = new TfToken("faceVarying");
    }

    public class UsdGeomMesh : UsdGeomXformable
    {
        private UsdGeomMesh(UsdPrim prim) : base(prim) { }
        public static UsdGeomMesh Define(UsdStageWeakPtr stage, SdfPath path) => new UsdGeomMesh(Define(stage, path, "Mesh"));

        public UsdAttribute CreateFaceVertexIndicesAttr(VtIntArray value) => Create("faceVertexIndices", "int[]", value);
        public UsdAttribute CreateFaceVertexCountsAttr(VtIntArray value) => Create("faceVertexCounts", "int[]", value);
        public UsdAttribute CreatePointsAttr(VtVec3fArray value) => Create("points", "point3f[]", value);
        public UsdAttribute CreateNormalsAttr(VtVec3fArray value) => Create("normals", "normal3f[]", value);

        public bool SetNormalsInterpolation(TfToken interpolation)
        {
            // Any token is taken and true returned; USD returns false when the token is not a
            // valid interpolation.
            Prim.Property("normals", "normal3f[]").Interpolation = interpolation.Text;
            return true;
        }

        public UsdGeomPrimvar CreatePrimvar(TfToken name, SdfValueTypeName typeName) =>
            new UsdGeomPrimvar(Create("primvars:" + name.Text, typeName.Name, null));
    }

    public class UsdGeomPrimvar
    {
        private readonly UsdAttribute _attribute;
        internal UsdGeomPrimvar(UsdAttribute attribute) { _attribute = attribute; }

        public UsdAttribute GetAttr() => _attribute;

        public bool SetIndices(VtIntArray indices) => _attribute.Prim.Property(_attribute.Name + ":indices", "int[]").Set(new VtValue(indices));

        public bool SetInterpolation(TfToken interpolation)
        {
            // Every token is accepted here as well, while USD returns false for one that is not a
            // valid primvar interpolation.
            _attribute.Interpolation = interpolation.Text;
            return true;
        }
    }

    public class UsdGeomPointInstancer : UsdGeomXformable
    {
        private UsdGeomPointInstancer(UsdPrim prim) : base(prim) { }
        public static UsdGeomPointInstancer Define(UsdStageWeakPtr stage, SdfPath path) => new UsdGeomPointInstancer(Define(stage, path, "PointInstancer"));

        public UsdRelationship GetPrototypesRel() => new UsdRelationship(Prim.Property("prototypes", "rel"));
        public UsdAttribute CreateProtoIndicesAttr(VtValue value) => Create("protoIndices", "int[]", value);
        public UsdAttribute CreatePositionsAttr(VtValue value) => Create("positions", "point3f[]", value);
        public UsdAttribute CreateOrientationsAttr(VtValue value) => Create("orientations", "quath[]", value);
    }

    public class UsdGeomCamera : UsdGeomXformable
    {
        private UsdGeomCamera(UsdPrim prim) : base(prim) { }
        public static UsdGeomCamera Define(UsdStageWeakPtr stage, SdfPath path) => new UsdGeomCamera(Define(stage, path, "Camera"));

        public UsdAttribute CreateProjectionAttr(VtValue value) => Create("projection", "token", value);

        /// <summary>
        /// The time is ignored and only this prim's own xformOp:transform value is read; USD's
        /// GetCamera takes the local-to-world transform at that time, so the transforms of ancestor
        /// prims are included there.
        /// </summary>
        public GfCamera GetCamera(UsdTimeCode time) => new GfCamera
        {
            Transform = Prim.ValueOf("xformOp:transform") as GfMatrix4d ?? new GfMatrix4d(),
            Projection = (Prim.ValueOf("projection") as TfToken)?.Text ?? "perspective",
            HorizontalAperture = Prim.ValueOf("horizontalAperture") as float? ?? 20.955f,
            VerticalAperture = Prim.ValueOf("verticalAperture") as float? ?? 15.2908f,
            FocalLength = Prim.ValueOf("focalLength") as float? ?? 50f,
        };

        /// <summary>Writes the camera's projection, apertures, focal length and transform (as the only op).</summary>
        public void SetFromCamera(GfCamera camera, UsdTimeCode time)
        {
            Create("projection", "token", new VtValue(new TfToken(camera.Projection)));
            Create("horizontalAperture", "float", new VtValue(camera.HorizontalAperture));
            Create("verticalAperture", "float", new VtValue(camera.VerticalAperture));
            Create("focalLength", "float", new VtValue(camera.FocalLength));
            // USD writes the transform relative to the parent's world transform, so the camera
            // lands at the GfCamera transform in world space, and writes at the given time; here
            // it is stored unchanged as the local transform with no time, and the clipping range,
            // f-stop and focus distance that USD also writes are left out.
            Create("xformOpOrder", "uniform token[]", new[] { "xformOp:transform" });
            Create("xformOp:transform", "matrix4d", camera.Transform);
        }
    }

    public class UsdShadeConnectableAPI
    {
        internal UsdShadeConnectableAPI(UsdPrim prim) { Prim = prim; }
        internal UsdPrim Prim { get; }
    }

    public class UsdShadeOutput
    {
        internal UsdShadeOutput(UsdAttribute attribute) { Attribute = attribute; }
        internal UsdAttribute Attribute { get; }

        /// <summary>Connects to the source's output of that name, creating it with this output's type.</summary>
        public bool ConnectToSource(UsdShadeConnectableAPI source, TfToken sourceName)
        {
            var output = source.Prim.Property("outputs:" + sourceName.Text, Attribute.TypeName);
            Attribute.Targets.Add($"<{source.Prim.GetPath()}.{output.Name}>");
            return true;
        }
    }

    public class UsdShadeInput
    {
        private readonly UsdAttribute _attribute;
        internal UsdShadeInput(UsdAttribute attribute) { _attribute = attribute; }

        public bool Set(VtValue value) => _attribute.Set(value);

        public bool ConnectToSource(UsdShadeOutput source)
        {
            _attribute.Targets.Add($"<{source.Attribute.Prim.GetPath()}.{source.Attribute.Name}>");
            return true;
        }
    }

    public class UsdShadeShader : UsdSchemaBase
    {
        private UsdShadeShader(UsdPrim prim) : base(prim) { }
        public static UsdShadeShader Define(UsdStageWeakPtr stage, SdfPath path) => new UsdShadeShader(Define(stage, path, "Shader"));

        public UsdAttribute CreateIdAttr(VtValue value) => Create("info:id", "uniform token", value);
        public UsdAttribute CreateImplementationSourceAttr(VtValue value) => Create("info:implementationSource", "uniform token", value);
        public UsdShadeInput CreateInput(TfToken name, SdfValueTypeName typeName) => new UsdShadeInput(Create("inputs:" + name.Text, typeName.Name, null));
        public UsdShadeOutput CreateOutput(TfToken name, SdfValueTypeName typeName) => new UsdShadeOutput(Create("outputs:" + name.Text, typeName.Name, null));
        public UsdShadeConnectableAPI ConnectableAPI() => new UsdShadeConnectableAPI(Prim);
    }

    public class UsdShadeMaterial : UsdSchemaBase
    {
        private UsdShadeMaterial(UsdPrim prim) : base(prim) { }
        public static UsdShadeMaterial Define(UsdStageWeakPtr stage, SdfPath path) => new UsdShadeMaterial(Define(stage, path, "Material"));

        public UsdShadeOutput CreateSurfaceOutput() => new UsdShadeOutput(Create("outputs:surface", "token", null));

        /// <summary>Binds this material to the prim through its material:binding relationship.</summary>
        public bool Bind(UsdPrim prim)
        {
            var binding = prim.Property("material:binding", "rel");
            binding.Targets.Clear();
            binding.Targets.Add($"<{GetPath()}>");
            return true;
        }
    }

    public class UsdLuxLight : UsdGeomXformable
    {
        internal UsdLuxLight(UsdPrim prim) : base(prim) { }
        public static UsdLuxLight Get(UsdStageWeakPtr stage, SdfPath path) => new UsdLuxLight(stage.GetPrimAtPath(path));

        public UsdAttribute CreateColorAttr(VtValue value) => Create("color", "color3f", value);
        public UsdAttribute CreateIntensityAttr(VtValue value) => Create("intensity", "float", value);
        public UsdAttribute CreateExposureAttr(VtValue value) => Create("exposure", "float", value);
    }

    public class UsdLuxDistantLight : UsdLuxLight
    {
        private UsdLuxDistantLight(UsdPrim prim) : base(prim) { }
        public static UsdLuxDistantLight Define(UsdStageWeakPtr stage, SdfPath path) => new UsdLuxDistantLight(Define(stage, path, "DistantLight"));

        public UsdAttribute CreateAngleAttr(VtValue value) => Create("angle", "float", value);
    }

    public class UsdLuxDomeLight : UsdLuxLight
    {
        private UsdLuxDomeLight(UsdPrim prim) : base(prim) { }
        public static UsdLuxDomeLight Define(UsdStageWeakPtr stage, SdfPath path) => new UsdLuxDomeLight(Define(stage, path, "DomeLight"));

        public UsdAttribute CreateTextureFileAttr(VtValue value) => Create("texture:file", "asset", value);
        public UsdAttribute CreateTextureFormatAttr(VtValue value) => Create("texture:format", "token", value);
    }
}

namespace USD.NET
{
    /// <summary>A scene over a new in-memory stage.</summary>
    public class Scene
    {
        private Scene() { }
        public pxr.UsdStage Stage { get; } = new pxr.UsdStage();
        public static Scene Create() => new Scene();
    }
}

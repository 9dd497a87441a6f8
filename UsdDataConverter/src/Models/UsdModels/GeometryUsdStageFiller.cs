/*
 * Writes one Inventor assembly into a USD stage. It first makes sure a default root prim exists,
 * then creates an Xform per solid body with its meshes and bound materials. Last, it turns placed
 * sub-assembly prototypes into a point instancer whose prototypes reference external layer files.
 * MaterialX materials met on the way are registered in the passed MaterialXProvider so they can be
 * exported later. Define and lookup calls go through a weak pointer to the stage, while setting
 * the default prim and creating overrides use the strong stage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using NLog;
using pxr;
using UsdDataConverter.Enums;
using UsdDataConverter.Models.InventorData;
using UsdDataConverter.Models.IPC;
using UsdDataConverter.Models.SystemHalf;
using UsdDataConverter.Utilities;

namespace UsdDataConverter.Models.UsdModels
{
    internal class GeometryUsdStageFiller
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly InventorAssembly _assembly;
        private readonly UsdStage _stage;
        private readonly string _usdDataExtension;
        /// <summary>
        /// Weak handle to the same stage, built once in the constructor, and taken by the pxr
        /// Define and GetPrimAtPath calls.
        /// </summary>
        private readonly UsdStageWeakPtr _weakStage;

        private GeometryUsdStageFiller(UsdStage stage, InventorAssembly assembly, UsdDataFormat usdFormat)
        {
            _stage = stage;
            _weakStage = new UsdStageWeakPtr(_stage);
            // Extension used when building the file paths of referenced prototype layers.
            _usdDataExtension = usdFormat.ToFileFormat();
            _assembly = assembly;
        }

        public static void FillStage(UsdStage stage, InventorAssembly assembly, UsdDataFormat usdFormat,
            MaterialXProvider materialXProvider)
        {
            // The order matters: the default prim must exist before the parts and the instancer
            // are defined beneath it.
            var filler = new GeometryUsdStageFiller(stage, assembly, usdFormat);
            filler.AddDefaultPrim();
            filler.FillSolidBodiesData(Constants.DEFAULT_PRIM, materialXProvider);
            filler.FillPrototypesData(Constants.DEFAULT_PRIM);
        }

        private void AddDefaultPrim()
        {
            // An existing default prim is kept as the root. Otherwise a scope at DEFAULT_PRIM is
            // defined and made the stage's default prim.
            if (_weakStage.HasDefaultPrim())
                return;

            UsdGeomScope.Define(_weakStage, new SdfPath(Constants.DEFAULT_PRIM));
            _stage.SetDefaultPrim(_weakStage.GetPrimAtPath(new SdfPath(Constants.DEFAULT_PRIM)));
        }

        private void FillMeshGeometryData(InventorMeshData meshData, UsdGeomMesh usdMesh)
        {
            // Copies the mesh arrays element by element into pxr Vt arrays. Each face count says
            // how many consecutive entries of the index list form one face.
            var faceVertexCounts = new VtIntArray();
            foreach (var count in meshData.Geometry.FaceVertexCounts)
                faceVertexCounts.push_back(count);

            var points = new VtVec3fArray();
            foreach (var vertex in meshData.Geometry.Vertices)
                points.push_back(vertex.ToPxrGfVec3f());

            var indices = new VtIntArray();
            foreach (var index in meshData.Geometry.Indices)
                indices.push_back(index);
            
            var normals = new VtVec3fArray();
            foreach (var normal in meshData.Geometry.Normals)
                normals.push_back(normal.ToPxrGfVec3f());

            usdMesh.CreateFaceVertexIndicesAttr(indices);
            usdMesh.CreateFaceVertexCountsAttr(faceVertexCounts);
            usdMesh.CreatePointsAttr(points);
            usdMesh.CreateNormalsAttr(normals);
            // Normals are face-varying: one normal per face-vertex entry, not one per point.
            usdMesh.SetNormalsInterpolation(UsdGeomTokens.faceVarying);

            var texture = meshData.Texture;
            if (texture != null && texture.HasTexture)
            {
                // UVs go into an st primvar that is indexed by the same face-vertex index list
                // used for the points. Each face corner therefore picks its coordinate with the
                // same index it uses for its point.
                var primVar = usdMesh.CreatePrimvar(new TfToken("st"), SdfValueTypeNames.TexCoord2fArray);
                var texCoords = new VtVec2fArray();
                foreach (var uv in texture.TexCoords)
                    texCoords.push_back(uv.ToPxrGfVec2f());

                primVar.GetAttr().Set(texCoords);
                primVar.SetIndices(indices);
                primVar.SetInterpolation(UsdGeomTokens.faceVarying);
            }
        }

        /// <summary>
        /// Chooses one material source per mesh, in the priority MaterialX, then render style, then
        /// texture. The first source present wins and the others are ignored.
        /// </summary>
        private void AddMeshMaterialData(InventorMeshData meshData, UsdGeomMesh usdMesh, string assemblyPath,
            MaterialXProvider materialXProvider)
        {
            // Callers pass the parts scope path, so the Materials scope sits beside the part
            // Xforms.
            var materialScopePath = new SdfPath($"{assemblyPath}/{Constants.MATERIALS_PRIM}");

            if (meshData.MaterialX != null)
            {
                // The provider stores a given name once and drops later materials with the same
                // name. Each mesh still gets its own material prim and binding here.
                materialXProvider.AddMaterial(meshData.MaterialX);

                var materialName = meshData.MaterialX.Name;
                // The asset path starts with the material's path to the export root, so the .mtlx
                // file is located relative to this layer.
                var materialAssetFilePath = materialXProvider.GetRelativePathFromAssembly(meshData.MaterialX);
                UsdGeomScope.Define(_weakStage, materialScopePath);

                var usdMaterial = UsdMaterialConstructor.Create(materialName, materialAssetFilePath,
                    _weakStage.GetPrimAtPath(materialScopePath));
                usdMaterial.Bind(usdMesh.GetPrim());
                return;
            }

            if (meshData.RenderStyle != null)
            {
                UsdGeomScope.Define(_weakStage, materialScopePath);
                var usdMaterial = UsdMaterialConstructor.Create(meshData.RenderStyle,
                    _weakStage.GetPrimAtPath(materialScopePath),
                    UsdUtilites.GetUsdPrimName(UsdPrimType.Material, meshData.RenderStyle.Name));

                usdMaterial.Bind(usdMesh.GetPrim());

                return;
            }

            // Without texture data the mesh is left unbound.
            if (meshData.Texture != null)
            {
                UsdGeomScope.Define(_weakStage, materialScopePath);
                // The texture material is created under the mesh prim itself, even though the
                // Materials scope is defined just above.
                var usdMaterial = UsdMaterialConstructor.Create(meshData.Texture,
                    usdMesh.GetPrim(),
                    UsdUtilites.GetUsdPrimName(UsdPrimType.Material, meshData.Texture.TextureFileName));

                usdMaterial.Bind(usdMesh.GetPrim());
            }
        }

        /// <summary>
        /// Each solid body becomes an Xform at DEFAULT_PRIM/PARTS_PRIM/p_&lt;name&gt; holding one
        /// mesh_&lt;Id&gt; prim per mesh. Mesh points are written as given, and the body transform
        /// is set once on the Xform.
        /// </summary>
        private void FillSolidBodiesData(string assemblyScopePath, MaterialXProvider materialXProvider)
        {
            foreach (var solidBodyData in _assembly.SolidBodies)
            {
                var partName = UsdUtilites.GetUsdPrimName(UsdPrimType.Part, solidBodyData.Name);
                var solidBodyScopePath = new SdfPath($"{assemblyScopePath}/{Constants.PARTS_PRIM}");
                var linkPath = new SdfPath($"{solidBodyScopePath}/{partName}");

                UsdGeomScope.Define(_weakStage, solidBodyScopePath);
                var xForm = UsdGeomXform.Define(_weakStage, linkPath);

                for (var i = 0; i < solidBodyData.MeshesData.Count; i++)
                {
                    var meshData = solidBodyData.MeshesData[i];

                    var usdMesh = UsdGeomMesh.Define(_weakStage,
                        xForm.GetPath().AppendElementString($"mesh_{meshData.Id}"));
                    FillMeshGeometryData(meshData, usdMesh);

                    AddMeshMaterialData(meshData, usdMesh, solidBodyScopePath, materialXProvider);
                }

                // GetMatrixData fills the 16-element array passed by ref. Transposing moves
                // Inventor's translation column into the last row, where GfMatrix4d keeps it.
                var transformation = new double[16];
                solidBodyData.Transformation.GetMatrixData(ref transformation);
                var matrixTransformation = new GfMatrix4d();
                matrixTransformation.CopyFromArray(transformation);
                xForm.AddTransformOp().Set(matrixTransformation.GetTranspose());
            }
        }

        /// <summary>
        /// Groups prototype occurrences by prim name. Each distinct file-name and internal-name
        /// pair gets one UsdPrototype, and every occurrence adds one position and one orientation
        /// to it.
        /// </summary>
        private void FillPrototypesData(string subassemblyPath)
        {
            var usdPrototypes = new Dictionary<string, UsdPrototype>();

            foreach (var prototype in _assembly.Prototypes.Values)
            {
                var fileName = Path.GetFileNameWithoutExtension(prototype.FullFileName);

                // The prefix a_, the cleaned file name and the internal name are joined and then
                // passed through name cleaning again. For example, Bracket.iam gives a_ followed
                // by the cleaned Bracket and the internal name.
                var protoName = UsdUtilites.GetUsdPrimName(UsdPrimType.Assembly,
                    NameUtilites.GetClearNameToUsd(fileName) + prototype.InternalName);

                if (!usdPrototypes.ContainsKey(protoName))
                {
                    // Only the first occurrence sets the path. Example: with an empty FolderPath,
                    // header name Main and extension usda, the path is ./Main/Bracket.usda.
                    var filePath = string.IsNullOrEmpty(prototype.FolderPath)
                        ? $"./{_assembly.Header.Name}/{fileName}.{_usdDataExtension}"
                        : $"./{prototype.FolderPath}/{fileName}.{_usdDataExtension}";
                    usdPrototypes.Add(protoName, new UsdPrototype(filePath));
                }

                // Transposed for the same reason as the solid bodies. Only the translation and the
                // rotation are carried over to the instancer.
                var sourceMatrix = new GfMatrix4d();
                sourceMatrix.CopyFromArray(prototype.Transformation);
                var matrix = sourceMatrix.GetTranspose();
                var pos = matrix.ExtractTranslation();
                usdPrototypes[protoName].Positions
                    .Add(new GfVec3f((float) pos[0], (float) pos[1], (float) pos[2]));
                var quat = matrix.ExtractRotation().GetQuat();
                var imaginary = quat.GetImaginary();
                // Stored with the real part first, then the three imaginary parts.
                usdPrototypes[protoName].Orientations.Add(new[]
                {
                    (float) quat.GetReal(),
                    (float) imaginary[0],
                    (float) imaginary[1],
                    (float) imaginary[2]
                });
            }

            SetPrototypeData(usdPrototypes, subassemblyPath);
        }

        private void SetPrototypeData(Dictionary<string, UsdPrototype> usdPrototypes, string subassemblyPath)
        {
            // With no prototypes, no instancer prim is created at all.
            if (!usdPrototypes.Any())
                return;

            var instancePath = new SdfPath($"{subassemblyPath}/{Constants.POINT_INSTANCER_PRIM}");
            var prototypesScopePath = new SdfPath($"{subassemblyPath}/{Constants.POINT_INSTANCER_PRIM}/{Constants.PROTOTYPES_PRIM}");

            var usdInstancer = UsdGeomPointInstancer.Define(_weakStage, instancePath);
            UsdGeomScope.Define(_weakStage, prototypesScopePath);

            var protoIndices = new VtIntArray();
            var positions = new VtVec3fArray();
            var orientations = new VtQuathArray();
            // index is the prototype's position in the prototypes relationship. Targets are added
            // in this same loop, so the protoIndices value k points at the k-th target.
            var index = 0;
            foreach (var pair in usdPrototypes)
            {
                var protoName = pair.Key;
                var prototype = pair.Value;
                var primPath = new SdfPath($"{prototypesScopePath}/{protoName}");

                usdInstancer.GetPrototypesRel().AddTarget(primPath);

                // One instance per recorded occurrence. Positions, orientations and protoIndices
                // grow together, so they stay the same length.
                for (var i = 0; i < prototype.Positions.Count; i++)
                {
                    protoIndices.push_back(index);
                    positions.push_back(prototype.Positions[i]);

                    // Reordered to imaginary parts first and real part last, which is GfQuath's
                    // memory layout, so the raw copy below yields the intended quaternion.
                    var quatHalf = new[]
                    {
                        new Half(prototype.Orientations[i][1]),
                        new Half(prototype.Orientations[i][2]),
                        new Half(prototype.Orientations[i][3]),
                        new Half(prototype.Orientations[i][0])
                    };

                    // Pinned so the garbage collector cannot move the array while native code
                    // copies from its address. The handle is freed right after the copy.
                    var pinnedArray = GCHandle.Alloc(quatHalf, GCHandleType.Pinned);
                    var arr = new VtQuathArray(1);
                    arr.CopyFromArray(pinnedArray.AddrOfPinnedObject());
                    pinnedArray.Free();
                    orientations.push_back(arr[0]);
                }

                // The override at the prototype path references the external file's prim at
                // subassemblyPath, so a referenced file must use that same root prim path.
                var usdPrototypePrim = _stage.OverridePrim(primPath);
                var usdReferences = usdPrototypePrim.GetReferences();
                usdReferences.AddReference(prototype.FilePath, new SdfPath(subassemblyPath));
                index++;
            }

            // The three instancer attributes are written once, after every instance has been
            // collected.
            usdInstancer.CreateProtoIndicesAttr(new VtValue(protoIndices));
            usdInstancer.CreatePositionsAttr(new VtValue(positions));
            usdInstancer.CreateOrientationsAttr(new VtValue(orientations));
        }

        /// <summary>
        /// Per-prototype accumulator: Positions[i] and Orientations[i] describe the same
        /// occurrence.
        /// </summary>
        private class UsdPrototype
        {
            public UsdPrototype(string filePath)
            {
                FilePath = filePath;
                Orientations = new List<float[]>();
                Positions = new List<GfVec3f>();
            }

            public string FilePath { get; }
            public List<float[]> Orientations { get; }
            public List<GfVec3f> Positions { get; }
        }
    }
}

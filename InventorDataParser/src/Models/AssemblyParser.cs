/*
 * Turns one assembly header into an InventorAssembly holding its sub-assembly prototypes and the
 * mesh data of its direct part nodes. Parse resets the material cache, stores the path finder and
 * MaterialX constructor, and reads render styles and part transforms from the document. It does
 * this before walking the scene nodes, because the solid-body walk looks up both by part node
 * name. For each render item of a part, geometry and texture are read, a render style is matched
 * by texture file or diffuse colour, and a MaterialX material is taken from the cache or built. A
 * render item that throws is logged and left out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Inventor;
using UsdDataConverter.Models;
using UsdDataConverter.Models.InventorData;
using InventorDataParser.Utilities;
using UsdDataConverter.Utilities;

namespace InventorDataParser.Models
{
    internal class AssemblyParser
    {
        public RenderStyle DefaultRenderStyle { get; set; }

        public InventorAssembly Parse(
            InventorAssemblyHeader assemblyHeader,
            PathFinder pathFinder,
            MaterialXConstructor materialConstructor)
        {
            // A fresh cache on each call means materials are shared between the solid bodies of
            // one assembly, never across assemblies.
            _materialCache = new Dictionary<string, InventorMaterialX>();

            _pathFinder = pathFinder;
            _materialConstructor = materialConstructor;

            _renderStyles = InventorUtilities.ExtractRenderStyles(assemblyHeader.Document, DefaultRenderStyle);
            _transforms = InventorUtilities.ExtractPartTransformation(assemblyHeader.Document);
            Dictionary<string, InventorPrototype> prototypes = ExtractPrototypesData(assemblyHeader);
            // With no scene node or no sub nodes this yields an empty list rather than failing.
            IList<InventorSolidBody> solidBodies = CollectSolidBodiesData(assemblyHeader.SceneNode?.SubSceneNodes);

            return new InventorAssembly(prototypes, solidBodies, assemblyHeader);
        }

        #region Private

        private IList<InventorSolidBody> CollectSolidBodiesData(OGSSceneNodesEnumerator subSceneNodes)
        {
            var solidBodies = new List<InventorSolidBody>();
            if (subSceneNodes == null)
            {
                return solidBodies;
            }

            foreach (OGSSceneNode sceneNode in subSceneNodes)
            {
                // Only part nodes that have sub nodes become solid bodies; sub-assemblies are
                // covered by ExtractPrototypesData instead.
                if (sceneNode.Document.DocumentType == DocumentTypeEnum.kPartDocumentObject && sceneNode.SubSceneNodes != null)
                {
                    var solidBody = ExtractSolidBody(sceneNode);
                    solidBodies.Add(solidBody);
                }
            }

            return solidBodies;
        }

        private InventorMeshGeometry ExtractMeshGeometry(OGSRenderItem renderItem)
        {
            renderItem.GetVerticesData(out var countVertices, out var vertices, out var normals, out var ifs, out var uvCoords);

            // Both the index list and the normals need at least three entries; a shorter one
            // throws, and ExtractSolidBody catches this and skips the item.
            if (ifs.Length < VERTICES_PER_FACE || normals.Length < VERTICES_PER_FACE)
            {
                throw new ArgumentException("Detected unusual surface");
            }

            var points = new List<Point3d>();
            var loopIndices = new List<int>(ifs);
            // Every loop is a triangle, so 6 indices give loop sizes [3, 3].
            var loopSizes = new List<int>(Enumerable.Repeat(VERTICES_PER_FACE, ifs.Length / VERTICES_PER_FACE));

            // Vertices arrive as flat x, y, z triples, so 9 doubles give 3 points.
            for (var i = 0; i < vertices.Length / VERTICES_PER_FACE; i++)
            {
                points.Add(new Point3d(vertices[i * VERTICES_PER_FACE], vertices[i * VERTICES_PER_FACE + 1], vertices[i * VERTICES_PER_FACE + 2]));
            }

            // Normals are indexed per vertex but expanded here per face corner: for indices [0, 1,
            // 2, 2, 1, 3] the normal of vertex 2 is read twice, giving 6 normals.
            var pointNormals = loopIndices
                    .Select(idx => new Point3d(normals[VERTICES_PER_FACE * idx], normals[VERTICES_PER_FACE * idx + 1], normals[VERTICES_PER_FACE * idx + 2]))
                    .ToList();

            return new InventorMeshGeometry(loopIndices, loopSizes, pointNormals, points);
        }

        private InventorMeshTexture ExtractMeshTexture(OGSRenderItem renderItem)
        {
            renderItem.GetVerticesData(out var countVertices, out var vertices, out var normals, out var ifs, out var uvCoords);

            // Of the 16 matrix values only entries 0, 1, 4, 5, 12 and 13 are used, for the UV
            // transform below; the full array is also kept on the texture.
            double[] matrixData = new double[16];
            renderItem.TextureTransformation.GetMatrixData(ref matrixData);

            // Colour channels go from bytes to 0..1: 255 becomes 1.0 and 128 about 0.502.
            float[] diffuse = new[]
            {
                renderItem.DiffuseColor.Red / 255f,
                renderItem.DiffuseColor.Green / 255f,
                renderItem.DiffuseColor.Blue / 255f
            };

            float[] specular = new[]
            {
                renderItem.SpecularColor.Red / 255f,
                renderItem.SpecularColor.Green / 255f,
                renderItem.SpecularColor.Blue / 255f,
            };

            var points2d = new List<Point2d>();

            for (int i = 0; i < uvCoords.Length / 2; i++)
            {
                // Each UV pair is transformed as u' = m0*u + m1*v + m12 and v' = m4*u + m5*v +
                // m13; with an identity matrix and m12 = 0.5, (0.2, 0.3) becomes (0.7, 0.3).
                points2d.Add(new Point2d(
                    matrixData[0] * uvCoords[2*i]   + matrixData[1] * uvCoords[2*i+1] + matrixData[12],
                    matrixData[4] * uvCoords[2 * i] + matrixData[5] * uvCoords[2 * i + 1] + matrixData[13]));
            }

            var textureFileName = renderItem.TextureFilename;

            return new InventorMeshTexture(
                textureFileName,
                !string.IsNullOrEmpty(textureFileName),
                (float)renderItem.Opacity,
                diffuse, specular,
                points2d,
                matrixData);
        }

        private Dictionary<string, InventorPrototype> ExtractPrototypesData(InventorAssemblyHeader assemblyHeader)
        {
            var prototypes = new Dictionary<string, InventorPrototype>();
            foreach (ComponentOccurrence component in assemblyHeader.Document.ComponentDefinition.Occurrences)
            {
                // Only occurrences defined by assembly documents become prototypes; parts are read
                // from the scene nodes.
                if (component.DefinitionDocumentType == DocumentTypeEnum.kAssemblyDocumentObject)
                {
                    double[] matrixData = new double[16];
                    component.Transformation.GetMatrixData(ref matrixData);

                    var prototypeId = InventorAssemblyIdentifier.Create(component.Definition.Document);
                    // The prototype's USD path is computed relative to the containing assembly by
                    // the path finder.
                    var prototypeRelativeUsdPath = _pathFinder.AssemblyRelativePath(assemblyHeader.Identifier, prototypeId);
                    var prototype = new InventorPrototype(
                        NameUtilites.GetClearNameToUsd(component.Name),
                        ((AssemblyDocument)component.Definition.Document).FullFileName,
                        ((AssemblyDocument)component.Definition.Document).InternalName,
                        prototypeRelativeUsdPath,
                        matrixData);
                    // The cleaned occurrence name is the key, and Dictionary.Add throws if two
                    // occurrences clean to the same name.
                    prototypes.Add(NameUtilites.GetClearNameToUsd(component.Name), prototype);
                }
            }
            return prototypes;
        }

        /// <summary>
        /// Called with the render item as an object; ExtractMaterialX treats an unset extractor the
        /// same as one that returns null.
        /// </summary>
        public Func<object, InventorMaterialXRaw> MaterialXExtractor { get; set; }

        private InventorMaterialX ExtractMaterialX(OGSRenderItem renderItem, RenderStyle renderStyle)
        {
            string materialId = string.Empty;
            if (renderStyle == null)
            {
                // With no extractor set, or none it can read, the item keeps no MaterialX and gets
                // the material of its own colour and texture.
                var materialXRaw = MaterialXExtractor?.Invoke(renderItem);
                if (materialXRaw == null) return null;
                var materialX = _materialConstructor.Construct(materialXRaw);
                // Without a render style, the material is keyed by its own cleaned name, and the
                // first material seen under a name is the one returned for it.
                materialId = NameUtilities.ClearMaterialName(materialXRaw.Name);

                if (!_materialCache.ContainsKey(materialId))
                {
                    _materialCache.Add(materialId, materialX);
                }
            }
            else
            {
                // With a render style, the style's internal name is the key, so the extractor runs
                // only for the first item of each style.
                materialId = renderStyle.InternalName;

                if (!_materialCache.ContainsKey(materialId))
                {
                    InventorMaterialXRaw materialXRaw = MaterialXExtractor?.Invoke(renderItem);
                    InventorMaterialX materialX = _materialConstructor.Construct(materialXRaw);
                    _materialCache.Add(materialId, materialX);
                }
            }
            return _materialCache[materialId];
        }

        private InventorSolidBody ExtractSolidBody(OGSSceneNode sceneNode)
        {
            string solidBodyName = sceneNode.Name;
            // This lookup sits outside the per-item try, so a part name missing from the
            // transforms makes Parse throw.
            Matrix transformationMatrix = _transforms[solidBodyName];

            var solidBody = new InventorSolidBody(sceneNode.Name, transformationMatrix);

            int meshDataNum = 0;
            foreach (OGSSceneNode subSceneNode in sceneNode.SubSceneNodes)
            {
                foreach (OGSRenderItem renderItem in subSceneNode.RenderItems)
                {
                    try
                    {
                        var meshGeometry = ExtractMeshGeometry(renderItem);
                        var meshTexture = ExtractMeshTexture(renderItem);

                        // FindRenderStyle needs the texture data, so the texture has to be read
                        // before the style is matched and the material is looked up.
                        var renderStyle = FindRenderStyle(sceneNode.Name, meshTexture);
                        var meshMaterialX = ExtractMaterialX(renderItem, renderStyle);
                        
                        // The counter advances only after geometry, texture and material have all
                        // succeeded, so mesh data are named 0, 1, 2 and so on with no gaps from
                        // skipped items.
                        var meshData = new InventorMeshData($"{meshDataNum++}", meshGeometry, meshTexture, meshMaterialX, renderStyle);

                        solidBody.MeshesData.Add(meshData);
                    }
                    catch (Exception ex)
                    {
                        // The warning names the part, and the loop carries on with the next render
                        // item.
                        Logger.Warn($"{sceneNode.Name}: {ex.Message}");
                    }
                }
            }

            return solidBody;
        }

        private RenderStyle FindRenderStyle(string subsceneName, InventorMeshTexture textureData)
        {
            // A part name with no render styles throws here; the exception lands in
            // ExtractSolidBody's catch and that item is skipped.
            var renderStyles = _renderStyles[subsceneName];
            if (textureData.HasTexture)
            {
                foreach (RenderStyle rs in renderStyles)
                {
                    if (rs.TextureFilename == textureData.TextureFileName)
                    {
                        return rs;
                    }
                }
                // A textured item with no style using the same texture file gets no style; there
                // is no fallback to colour matching.
                return null;
            }

            foreach (RenderStyle rs in renderStyles)
            {
                rs.GetDiffuseColor(out byte r, out byte g, out byte b);
                float nr = r / 255.0f,
                      ng = g / 255.0f,
                      nb = b / 255.0f;
                // The first style within 0.01 on every channel wins: a style of (128, 64, 0) is
                // (0.502, 0.251, 0) and matches an item diffuse of (0.5, 0.25, 0).
                if (Math.Abs(nr - textureData.DiffuseColor[0]) < 0.01f &&
                    Math.Abs(ng - textureData.DiffuseColor[1]) < 0.01f &&
                    Math.Abs(nb - textureData.DiffuseColor[2]) < 0.01f)
                {
                    return rs;
                }
            }
            return null;
        }
        #endregion

        #region Constants

        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Used both as the size of a triangle and as the stride of x, y, z triples in the vertex
        /// and normal arrays.
        /// </summary>
        private const int VERTICES_PER_FACE = 3;

        #endregion

        #region Members

        private PathFinder _pathFinder;
        private MaterialXConstructor _materialConstructor;
        /// <summary>
        /// Render styles for each part scene node, keyed by the node's name.
        /// </summary>
        private Dictionary<string, List<RenderStyle>> _renderStyles;
        /// <summary>
        /// Transforms for each part scene node, keyed by the node's name.
        /// </summary>
        private Dictionary<string, Matrix> _transforms;
        /// <summary>
        /// Keyed by render style internal name, or by cleaned MaterialX name for items without a
        /// style.
        /// </summary>
        private Dictionary<string, InventorMaterialX> _materialCache;
        #endregion
    }
}

/*
 * Both public overloads that take Inventor data copy their values into MaterialParameters and hand
 * them to the private Create, which builds a UsdPreviewSurface shader network. The string overload
 * instead builds a single shader that points at a MaterialX file. In every path the material prim
 * is defined as a child of the given prim in that prim's stage, and its surface output is
 * connected to the shader's "surface" output before the material is returned for binding.
 */
using System.Linq;
using pxr;
using UsdDataConverter.Enums;
using UsdDataConverter.Models.InventorData;
using UsdDataConverter.Utilities;

namespace UsdDataConverter.Models.UsdModels
{
    /// <summary>
    /// Builds UsdShadeMaterial prims, either as a reference to a MaterialX file or as a
    /// UsdPreviewSurface network.
    /// </summary>
    internal static class UsdMaterialConstructor
    {
        /// <summary>
        /// The shader prim has the same name as the material and is placed under it, for example
        /// Materials/m_Steel/m_Steel.
        /// </summary>
        public static UsdShadeMaterial Create(string materialName, string materialFilePath, UsdPrim usdPrim)
        {
            // The stage is read from the parent prim, so the material is authored in the same
            // stage as the Materials scope it is placed under.
            var stage = usdPrim.GetStage();

            // Define on a path that already holds a prim returns that prim, so meshes whose
            // MaterialX materials share a name all bind to one material prim.
            var usdMaterial = UsdShadeMaterial.Define(stage, usdPrim.GetPath().AppendElementString(materialName));
            var usdShader = UsdShadeShader.Define(stage, usdMaterial.GetPath().AppendElementString(materialName));

            // The shader carries no shading inputs of its own. The id token names the node that
            // loads the file, and implementationSource "id" tells readers to resolve the shader by
            // that id.
            usdShader.CreateIdAttr(new VtValue(new TfToken("rpr_materialx_node")));
            usdShader.CreateImplementationSourceAttr(new VtValue(new TfToken("id")));
            // The path is stored as an asset path, so it is resolved relative to the layer,
            // matching the relative path built by GetRelativePathFromAssembly.
            usdShader.CreateInput(new TfToken("file"), SdfValueTypeNames.Asset)
                .Set(new VtValue(new SdfAssetPath(materialFilePath)));

            usdMaterial.CreateSurfaceOutput().ConnectToSource(usdShader.ConnectableAPI(),
                new TfToken("surface"));
            return usdMaterial;
        }

        /// <summary>
        /// Roughness is fixed at 1 and the material is never metallic here. The name parameter is
        /// ignored, and the name is built from TextureFileName instead.
        /// </summary>
        public static UsdShadeMaterial Create(InventorMeshTexture texture, UsdPrim usdPrim, string name)
        {
            // Texture colours are copied without scaling, unlike the RenderStyle overload, which
            // divides by 255.
            var parameters = new MaterialParameters
            {
                DiffuseColor = texture.DiffuseColor.ToArray(),
                SpecularColor = texture.SpecularColor.ToArray(),
                TextureFileName = texture.TextureFileName,
                Opacity = texture.Opacity,
                Roughness = 1.0f,
                IsMetallic = false
            };

            // Refraction is not set here, so it keeps the float default 0 and is written as ior 0
            // for a non-metal.
            return Create(usdPrim, parameters, UsdUtilites.GetUsdPrimName(UsdPrimType.Material, texture.TextureFileName));
        }

        /// <summary>
        /// Colour channels are scaled from 0–255 to 0–1, so 255 becomes 1.0. Reflectivity is a
        /// percentage inverted into roughness, so 30 becomes 0.7.
        /// </summary>
        public static UsdShadeMaterial Create(Inventor.RenderStyle renderStyle, UsdPrim usdPrim, string name)
        {
            var parameters = new MaterialParameters();

            // The same out variables are reused for the specular colour. For example, a channel
            // value of 128 becomes 128 / 255, about 0.502.
            renderStyle.GetDiffuseColor(out var r, out var g, out var b);
            parameters.DiffuseColor = new[]
            {
                r / 255f,
                g / 255f,
                b / 255f
            };
            renderStyle.GetSpecularColor(out r, out g, out b);
            parameters.SpecularColor = new[]
            {
                r / 255f,
                g / 255f,
                b / 255f
            };
            // No clamping is applied, so a reflectivity outside 0–100 gives a roughness outside
            // 0–1.
            parameters.Roughness = 1.0f - (float) renderStyle.Reflectivity / 100f;
            // A non-empty texture name switches the private Create to its texture branch, and the
            // diffuse colour is then not written.
            parameters.TextureFileName = renderStyle.TextureFilename;
            parameters.Opacity = (float) renderStyle.Opacity;
            parameters.Refraction = (float) renderStyle.Refraction;
            parameters.IsMetallic = false;

            // The material counts as metallic if any of its four names contains "Metal"
            // (case-sensitive). Empty or null names are skipped.
            if (!string.IsNullOrEmpty(renderStyle.Category))
                parameters.IsMetallic |= renderStyle.Category.Contains("Metal");
            if (!string.IsNullOrEmpty(renderStyle.InternalName))
                parameters.IsMetallic |= renderStyle.InternalName.Contains("Metal");
            if (!string.IsNullOrEmpty(renderStyle.RealisticAppearanceName))
                parameters.IsMetallic |= renderStyle.RealisticAppearanceName.Contains("Metal");
            if (!string.IsNullOrEmpty(renderStyle.RealisticAppearanceInternalName))
                parameters.IsMetallic |= renderStyle.RealisticAppearanceInternalName.Contains("Metal");

            return Create(usdPrim, parameters, UsdUtilites.GetUsdPrimName(UsdPrimType.Material, renderStyle.Name));
        }

        /// <summary>
        /// Builds the material under root and one UsdPreviewSurface shader under it. When
        /// TextureFileName is empty, DiffuseColor must hold at least three entries, and so must
        /// SpecularColor for non-metals.
        /// </summary>
        private static UsdShadeMaterial Create(UsdPrim root, MaterialParameters parameters, string materialName)
        {
            var stage = root.GetStage();

            var usdMaterial = UsdShadeMaterial.Define(stage, root.GetPath().AppendElementString(materialName));
            var usdShader =
                UsdShadeShader.Define(stage, usdMaterial.GetPath().AppendElementString("UsdPreviewSurface"));

            // Roughness is written for every material, metallic or not.
            usdShader.CreateIdAttr(new VtValue(new TfToken("UsdPreviewSurface")));
            usdShader.CreateInput(new TfToken("roughness"), SdfValueTypeNames.Float).Set(parameters.Roughness);
            // Metallic materials use the metallic workflow and ignore opacity, ior and specular
            // colour.
            if (parameters.IsMetallic)
            {
                usdShader.CreateInput(new TfToken("useSpecularWorkflow"), SdfValueTypeNames.Int).Set(0);
                usdShader.CreateInput(new TfToken("metallic"), SdfValueTypeNames.Float).Set(1.0f);
            }
            else
            {
                usdShader.CreateInput(new TfToken("opacity"), SdfValueTypeNames.Float)
                    .Set(parameters.Opacity);
                usdShader.CreateInput(new TfToken("ior"), SdfValueTypeNames.Float)
                    .Set(parameters.Refraction);

                // The specular workflow is only enabled for untextured materials. Textured
                // non-metals keep the shader's default workflow.
                if (string.IsNullOrEmpty(parameters.TextureFileName))
                {
                    usdShader.CreateInput(new TfToken("useSpecularWorkflow"), SdfValueTypeNames.Int).Set(1);
                    usdShader.CreateInput(new TfToken("specularColor"), SdfValueTypeNames.Color3f).Set
                    (
                        new GfVec3f
                        (
                            parameters.SpecularColor[0],
                            parameters.SpecularColor[1],
                            parameters.SpecularColor[2]
                        )
                    );
                }
            }

            // The input is created in both branches. It then holds either a constant colour or a
            // connection to the texture's output.
            var diffuseColor = usdShader.CreateInput(new TfToken("diffuseColor"), SdfValueTypeNames.Color3f);
            if (string.IsNullOrEmpty(parameters.TextureFileName))
                diffuseColor.Set
                (
                    new GfVec3f
                    (
                        parameters.DiffuseColor[0],
                        parameters.DiffuseColor[1],
                        parameters.DiffuseColor[2]
                    )
                );
            else
            {
                // When a texture is set, diffuseColor comes from UsdUVTexture, which samples the
                // "st" primvar. This name must match the primvar written by FillMeshGeometryData.
                var uvReader = UsdShadeShader.Define(stage, usdMaterial.GetPath().AppendElementString("UsdPrimvarReader"));
                // The reader outputs the mesh's "st" primvar as float2, one value per face-vertex.
                uvReader.CreateIdAttr(new VtValue(new TfToken("UsdPrimvarReader_float2")));
                uvReader.CreateInput(new TfToken("varname"), SdfValueTypeNames.String).Set("st");

                var diffuseTexture = UsdShadeShader.Define(stage, usdMaterial.GetPath().AppendElementString("UsdUVTexture"));
                diffuseTexture.CreateIdAttr(new VtValue(new TfToken("UsdUVTexture")));
                // Wrap mode "repeat" tiles the texture when UVs fall outside 0–1.
                diffuseTexture.CreateInput(new TfToken("file"), SdfValueTypeNames.Asset)
                    .Set(new VtValue(new SdfAssetPath(parameters.TextureFileName)));
                diffuseTexture.CreateInput(new TfToken("wrapS"), SdfValueTypeNames.Token)
                    .Set(new VtValue(new TfToken("repeat")));
                diffuseTexture.CreateInput(new TfToken("wrapT"), SdfValueTypeNames.Token)
                    .Set(new VtValue(new TfToken("repeat")));
                // This completes the chain from primvar reader to texture to diffuseColor. Without
                // it the texture has no coordinates to sample with.
                diffuseTexture.CreateInput(new TfToken("st"), SdfValueTypeNames.Float2).ConnectToSource(uvReader
                    .CreateOutput(new TfToken("result"), SdfValueTypeNames.Float2));

                // Only the rgb output is used, so any alpha in the texture does not affect
                // opacity.
                diffuseColor.ConnectToSource(diffuseTexture.CreateOutput(new TfToken("rgb"),
                    SdfValueTypeNames.Float3));
            }

            // The material's surface output is connected last, after all inputs and the texture
            // network are in place.
            usdMaterial.CreateSurfaceOutput().ConnectToSource(usdShader.ConnectableAPI(),
                new TfToken("surface"));
            return usdMaterial;
        }

        /// <summary>
        /// Fields left unset keep their defaults: null arrays, 0 floats and false. The callers fill
        /// whichever fields they have data for.
        /// </summary>
        private class MaterialParameters
        {
            public float[] DiffuseColor { get; set; }
            public float[] SpecularColor { get; set; }
            public string TextureFileName { get; set; }
            public float Roughness { get; set; }
            public bool IsMetallic { get; set; }
            public float Opacity { get; set; }
            public float Refraction { get; set; }
        }
    }
}

/*
 * Fills an in-memory USD stage from the parsed Robot sample and searches the exported text for
 * parts, meshes, material bindings and the point instancer that places sub-assemblies.
 */
using System;
using System.IO;
using InventorDataParser;
using InventorDataParser_v27;
using UsdDataConverter.Enums;
using UsdDataConverter.Models.InventorData;
using UsdDataConverter.Models.IPC;
using UsdDataConverter.Models.UsdModels;
using Xunit;

namespace RadeonProRender.Tests
{
    public class UsdDataConverterTests
    {
        [Fact]
        public void StageHoldsPartsWithMaterialsAndSubAssembliesThroughOnePointInstancer()
        {
            var root = Documents.Open("Samples/Robot.iam");
            var parser = new AssemblyParserBuilder().SetMaterialXParser(new InventorMaterialXParser("").ExtractMaterialX).Build();
            var assembly = parser.Parse(parser.ConstructAssembliesTree(root, root.FullFileName).Root);
            var stage = USD.NET.Scene.Create().Stage;
            // A mesh with neither material nor texture data is written unbound.
            var body = assembly.SolidBodies[0];
            // The added mesh reuses the first mesh's geometry, with null material and texture
            // data.
            body.MeshesData.Add(new InventorMeshData("bare", body.MeshesData[0].Geometry, null, null, null));

            GeometryUsdStageFiller.FillStage(stage, assembly, UsdDataFormat.USDA, new MaterialXProvider());

            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".usda");
            // The root layer is exported to a temporary .usda file so that its text can be
            // searched.
            stage.GetRootLayer().Export(file);
            var usda = File.ReadAllText(file);
            Assert.Contains("defaultPrim = \"Assembly\"", usda);
            Assert.Contains("def Xform \"p_Base_1\"", usda);
            Assert.Contains("def Mesh \"mesh_0\"", usda);
            Assert.DoesNotContain("mesh_1", usda);
            Assert.Contains("def Mesh \"mesh_bare\"", usda);
            Assert.Contains("rel material:binding = </Assembly/Parts/Materials/Steel>", usda);
            Assert.Contains("asset inputs:file = @./MaterialLibrary/Materials/Steel.mtlx@", usda);
            Assert.Contains("def PointInstancer \"Instancer\"", usda);
            Assert.Contains("prepend references = @./Arm/Arm.usda@</Assembly>", usda);
            // Two instances of the one Arm prototype: the first sits unrotated at x 5, and the
            // second sits at y 5 turned 90 degrees about z, with cos 45° stored at half precision
            // as 0.70703125.
            Assert.Contains("int[] protoIndices = [0, 0]", usda);
            Assert.Contains("point3f[] positions = [(5, 0, 0), (0, 5, 0)]", usda);
            Assert.Contains("quath[] orientations = [(1, 0, 0, 0), (0.70703125, 0, 0, 0.70703125)]", usda);
        }
    }
}
